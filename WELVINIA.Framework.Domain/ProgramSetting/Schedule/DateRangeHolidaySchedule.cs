/*
 * A holiday that covers the span from StartDate to EndDate. Serialisation stores the program ID,
 * the two flags, the description and both dates as single bytes, with years offset from 2000; the
 * serialisation constructor rebuilds them. Date reports StartDate unless the instance came from
 * the copy constructor, which pins Date to a given date while copying the range and settings from
 * its source.
 */
using System;
using System.Runtime.Serialization;
using WELVINIA.Framework.Domain.ProgramSetting.Program;
using System.Security.Permissions;

namespace WELVINIA.Framework.Domain.ProgramSetting.Schedule
{
    [Serializable]
    public class DateRangeHolidaySchedule : HolidaySchedule
    {
        /// <summary>
        /// Read only after the copy constructor has cleared useStartDate4Date.
        /// </summary>
        private DateTime date;
        /// <summary>
        /// Only the getter is overridden, so setting Date reaches the base property, which this
        /// getter does not read.
        /// </summary>
        public override DateTime Date
        {
            get
            {
                if (useStartDate4Date)
                    return this.StartDate;
                else return date;
            }
        }

        public DateTime StartDate { set; get; }

        public DateTime EndDate { set; get; }


        #region SerializableAttribute Overload
        /// <summary>
        /// Serialize the date range holiday schedule.
        /// </summary>
        /// <param name="info">Serialization Information</param>
        /// <param name="context">Thông tin thiết lập phục vụ cho việc phục hồi đối tượng</param>
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // Each value is stored as one byte, so Convert.ToByte throws OverflowException for a
            // program ID above 255 or a year outside 2000 to 2255. For example, 2024 is stored as
            // 24.
            info.AddValue("ProgramID", Convert.ToByte(this.ProgramID), typeof(byte));
            info.AddValue("EffectingYear", this.EffectingYear, typeof(byte));
            info.AddValue("HolidayScheduleType", this.HolidayScheduleType, typeof(byte));

            info.AddValue("StartYear", Convert.ToByte(this.StartDate.Year - 2000), typeof(byte));
            info.AddValue("StartMonth", Convert.ToByte(this.StartDate.Month), typeof(byte));
            info.AddValue("StartDay", Convert.ToByte(this.StartDate.Day), typeof(byte));

            info.AddValue("EndYear", Convert.ToByte(this.EndDate.Year - 2000), typeof(byte));
            info.AddValue("EndMonth", Convert.ToByte(this.EndDate.Month), typeof(byte));
            info.AddValue("EndDay", Convert.ToByte(this.EndDate.Day), typeof(byte));
            info.AddValue("Description", this.Description, typeof(string));
        }
        /// <summary>
        /// Set to true by the field initializer for every constructor except the copy constructor,
        /// so deserialised and default instances report StartDate as their Date.
        /// </summary>
        private bool useStartDate4Date = true;
        /// <summary>
        /// Set up object.
        /// </summary>
        /// <param name="info">Serialization Information</param>
        /// <param name="context">Thông tin thiết lập phục vụ cho việc phục hồi đối tượng</param>
        public DateRangeHolidaySchedule(SerializationInfo info, StreamingContext context)
        {
            // Sets only the numeric ID. The base marks the program object NonSerialized, so it is
            // not restored here.
            this.ProgramID = Convert.ToInt32((byte)info.GetValue("ProgramID", typeof(byte)));
            this.EffectingYear = (byte)info.GetValue("EffectingYear", typeof(byte));
            this.HolidayScheduleType = (byte)info.GetValue("HolidayScheduleType", typeof(byte));
            this.Description = (string)info.GetValue("Description", typeof(string));

            // Adds 2000 back to the stored byte, so 24 becomes 2024. new DateTime throws when the
            // stored month and day do not form a valid date.
            int year = Convert.ToInt32((byte)info.GetValue("StartYear", typeof(byte))) + 2000;
            int month = Convert.ToInt32((byte)info.GetValue("StartMonth", typeof(byte)));
            int day = Convert.ToInt32((byte)info.GetValue("StartDay", typeof(byte)));
            this.StartDate = new DateTime(year, month, day);

            int endyear = Convert.ToInt32((byte)info.GetValue("EndYear", typeof(byte))) + 2000;
            int endmonth = Convert.ToInt32((byte)info.GetValue("EndMonth", typeof(byte)));
            int endday = Convert.ToInt32((byte)info.GetValue("EndDay", typeof(byte)));
            this.EndDate = new DateTime(endyear, endmonth, endday);
        }
        #endregion

        public DateRangeHolidaySchedule()
        {
        }

        /// <summary>
        /// Copies the range and settings from src but makes Date return srcDate. Program, whose
        /// setter also records its ID, is copied only when src.Program is non-null.
        /// </summary>
        public DateRangeHolidaySchedule(DateRangeHolidaySchedule src, DateTime srcDate)
        {
            date = srcDate;
            useStartDate4Date = false;
            StartDate = src.StartDate;
            EndDate = src.EndDate;
            if (src.Program != null)
                Program = src.Program;
            Description = src.Description;
            EffectingYear = src.EffectingYear;
            HolidayScheduleType = src.HolidayScheduleType;
            Enable = src.Enable;
        }

    }
}
