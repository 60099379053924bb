/*
 * A holiday entry in the schedule priority chain, carrying a description, a type and a year flag,
 * and handling its own serialisation. UpdateSchedule places another schedule relative to this one:
 * a yearly schedule climbs to the top of the chain, a weekly one goes directly below, and another
 * holiday only lends its program. DeleteYearlySchedule removes a yearly link that sits directly
 * above. Serialisation stores the program ID, the flags and the date as single bytes, with the
 * year offset from 2000, plus the description.
 */
using System;
using System.Runtime.Serialization;
using WELVINIA.Infrastructure.Validation;
using WELVINIA.Framework.Domain.ProgramSetting.Program;

namespace WELVINIA.Framework.Domain.ProgramSetting.Schedule
{
    [SerializableAttribute]
    public class HolidaySchedule : WELVINIAScheduleModel, ISerializable
    {


        public HolidaySchedule() { }

        public HolidaySchedule(DateTime date, WELVINIAProgram p)
            : base(date, p)
        {
        }

        public HolidaySchedule(DateTime date, WELVINIAProgram p, string description)
            : base(date, p)
        {
            this.Description = description;
        }


        /// <summary>
        /// This holiday's own colour. The base Color property returns it only when nothing sits
        /// above this schedule in the chain.
        /// </summary>
        protected override string RealColor
        {
            get
            {
                return "#f06f55";
            }
        }

        /// <summary>
        /// Update stack
        /// </summary>
        /// <param name="schedule"></param>
        public override void UpdateSchedule(WELVINIAScheduleModel schedule)
        {
            // A YearlySchedule is passed up the chain until it reaches the topmost schedule, which
            // then links it above itself in both directions.
            if (schedule is YearlySchedule)
            {
                if (this.HigherPriority != null)
                    this.HigherPriority.UpdateSchedule(schedule);
                else
                {
                    this.HigherPriority = schedule;
                    this.HigherPriority.LowerPriority = this;
                }
            }
            else if (schedule is HolidaySchedule)
            {
                // Another holiday only supplies its program. The field is written directly, so the
                // Program setter's ID update and change notifications do not run.
                this.program = schedule.program;
            }
            else if (schedule is WeeklySchedule)
            {
                // A WeeklySchedule goes directly below this one and replaces any earlier
                // LowerPriority link. Schedules of other types are ignored.
                this.LowerPriority = schedule;
                schedule.HigherPriority = this;
            }
        }

        private string description;
        /// <summary>
        /// Gets the HolidaySchedule description.
        /// </summary>
        public string Description
        {
            #region implementation
            get
            {
                return description;
            }
            set
            {
                // A value that StringValidation reports as failing the 32 length limit is replaced
                // by an empty string rather than rejected.
                if (StringValidation.ValidateStringLength(value, 32).Code == Infrastructure.Enums.ErrorCode.NoError)
                {
                    description = value;
                }
                else
                    description = "";
            }
            #endregion
        }

        protected byte holidayScheduleType;
        /// <summary>
        /// Gets or sets the HolidayScheduleType.
        /// </summary>
        public byte HolidayScheduleType
        {
            get
            {
                // Only 0, 1 and 2 are kept. Any other stored value is reset to 0 when read; for
                // example, 7 reads as 0 and remains 0 afterwards.
                if (holidayScheduleType != 0 &&
                    holidayScheduleType != 1 &&
                    holidayScheduleType != 2
                    )
                {
                    this.holidayScheduleType = 0;
                }
                return holidayScheduleType;
            }
            set
            {
                holidayScheduleType = value;
            }
        }

        protected byte effectingYear;
        /// <summary>
        /// Gets or sets the EffectingYear.
        /// </summary>
        public byte EffectingYear
        {
            get
            {
                // Only 0 and 1 are kept. Any other stored value is reset to 0 when read.
                if (this.effectingYear != 0 && this.effectingYear != 1)
                {
                    this.effectingYear = 0;
                }
                return effectingYear;
            }
            set
            {
                effectingYear = value;
            }
        }

        public override void DeleteYearlySchedule()
        {
            // Only a YearlySchedule directly above is unlinked, in both directions. The is test
            // already excludes null.
            if (HigherPriority is YearlySchedule && this.HigherPriority != null)
            {
                this.HigherPriority.LowerPriority = null;
                this.HigherPriority = null;
            }
        }

        #region SerializableAttribute Overload
        /// <summary>
        /// Serialize the holiday schedule.
        /// </summary>
        /// <param name="info">Serialization Information</param>
        /// <param name="context">Thông tin thiết lập phục vụ cho việc phục hồi đối tượng</param>
        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // Writes the two flags' backing fields, so values the getters would reset to 0 are
            // written as stored. Convert.ToByte throws OverflowException for a program ID above
            // 255 or a year outside 2000 to 2255.
            info.AddValue("ProgramID", Convert.ToByte(this.ProgramID), typeof(byte));
            info.AddValue("EffectingYear", this.effectingYear, typeof(byte));
            info.AddValue("HolidayScheduleType", this.holidayScheduleType, typeof(byte));

            info.AddValue("Year", Convert.ToByte(this.Date.Year - 2000), typeof(byte));
            info.AddValue("Month", Convert.ToByte(this.Date.Month), typeof(byte));
            info.AddValue("Day", Convert.ToByte(this.Date.Day), typeof(byte));
            info.AddValue("Description", this.Description, typeof(string));
        }

        /// <summary>
        /// Set up object.
        /// </summary>
        /// <param name="info">Serialization Information</param>
        /// <param name="context">Thông tin thiết lập phục vụ cho việc phục hồi đối tượng</param>
        public HolidaySchedule(SerializationInfo info, StreamingContext context)
        {
            // Restores only the ID. The program object is NonSerialized and stays null, so Program
            // falls back to Constant.NO_PRGRAM when the ID is 0.
            this.ProgramID = Convert.ToInt32((byte)info.GetValue("ProgramID", typeof(byte)));
            this.effectingYear = (byte)info.GetValue("EffectingYear", typeof(byte));
            this.holidayScheduleType = (byte)info.GetValue("HolidayScheduleType", typeof(byte));

            int year = Convert.ToInt32((byte)info.GetValue("Year", typeof(byte))) + 2000;
            int month = Convert.ToInt32((byte)info.GetValue("Month", typeof(byte)));
            int day = Convert.ToInt32((byte)info.GetValue("Day", typeof(byte)));
            // new DateTime throws ArgumentOutOfRangeException when the stored month and day do not
            // form a valid date.
            this.Date = new DateTime(year, month, day);

            // Goes through the Description setter, so stored text that fails the 32 length check
            // comes back empty.
            this.Description = (string)info.GetValue("Description", typeof(string));
        }
        #endregion


    }
}
