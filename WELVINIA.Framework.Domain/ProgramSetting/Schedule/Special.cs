/*
 * Defines single-day holiday schedule kinds that derive from SingleHolidaySchedule. Only the fixed
 * day-of-week kind writes its own values in GetObjectData and reads them back in its serialization
 * constructor. It packs the date as three bytes, with the year stored as an offset from 2000. The
 * other kinds pass the SerializationInfo straight to the base constructor. Writer and reader must
 * keep the same keys and types, because each value is read back by the name and type it was
 * written with.
 */
using System;
using System.Runtime.Serialization;

namespace WELVINIA.Framework.Domain.ProgramSetting.Schedule
{
    [Serializable]
    public class FixedDayOfWeekSingleDayHoliday : SingleHolidaySchedule
    {
        public byte Day { get; set; }
        public byte Month { get; set; }
        public byte Week { get; set; }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // The program ID is narrowed to a byte, and Convert.ToByte throws OverflowException
            // for values outside 0 to 255.
            info.AddValue("ProgramID", Convert.ToByte(programID), typeof(byte));
            info.AddValue("EffectingYear", effectingYear, typeof(byte));
            info.AddValue("HolidayScheduleType", holidayScheduleType, typeof(byte));
            // The year is stored as an offset from 2000, so 2025 becomes 25. Years before 2000 or
            // after 2255 make Convert.ToByte throw.
            info.AddValue("Year", Convert.ToByte(Date.Year - 2000), typeof(byte));
            info.AddValue("Month", Convert.ToByte(Date.Month), typeof(byte));
            info.AddValue("Day", Convert.ToByte(Date.Day), typeof(byte));
            info.AddValue("Description", Description, typeof(string));
            info.AddValue("Week", Week, typeof(byte));
        }

        public FixedDayOfWeekSingleDayHoliday(SerializationInfo info, StreamingContext context)
        {
            programID = Convert.ToInt32(info.GetValue("ProgramID", typeof(byte)));
            effectingYear = (byte)info.GetValue("EffectingYear", typeof(byte));
            holidayScheduleType = (byte)info.GetValue("HolidayScheduleType", typeof(byte));

            // Reverses the year offset, so a stored 25 gives 2025. The DateTime constructor throws
            // ArgumentOutOfRangeException if the month and day do not form a valid date.
            var year = Convert.ToInt32(info.GetValue("Year", typeof(byte))) + 2000;
            var month = Convert.ToInt32(info.GetValue("Month", typeof(byte)));
            var day = Convert.ToInt32(info.GetValue("Day", typeof(byte)));
            Date = new DateTime(year, month, day);

            Description = (string)info.GetValue("Description", typeof(string));
            // Day receives the weekday index of the restored date (Sunday 0 through Saturday 6),
            // not the day of month read under the "Day" key. Month is likewise taken from the
            // rebuilt date rather than read separately.
            Day = Convert.ToByte((int)Date.DayOfWeek);
            Month = Convert.ToByte(Date.Month);
            Week = (byte)info.GetValue("Week", typeof(byte));
        }

        public FixedDayOfWeekSingleDayHoliday()
            : base()
        {

        }
    }

    [Serializable]
    public class DetermintedAnnuallySingleDayHoliday : SingleHolidaySchedule, ISerializable
    {
        public DetermintedAnnuallySingleDayHoliday() : base() { }
        public DetermintedAnnuallySingleDayHoliday(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public class SubstitudeDaySingleDayHoliday : SingleHolidaySchedule, ISerializable
    {
        public SubstitudeDaySingleDayHoliday() : base() { }
        public SubstitudeDaySingleDayHoliday(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public class SandwichedDaySingleDayHoliday : SingleHolidaySchedule, ISerializable
    {
        /// <summary>
        /// Left and Right hold the neighbouring holiday schedules. The serialization constructor
        /// only forwards to the base.
        /// </summary>
        public HolidaySchedule Left { get; set; }
        public HolidaySchedule Right { get; set; }
        public SandwichedDaySingleDayHoliday() : base() { }
        public SandwichedDaySingleDayHoliday(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
