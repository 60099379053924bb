/*
 * Builds a single-day holiday on a date given to the constructor. BuildHoliday only copies that
 * date and the description into a new schedule and does no date calculation.
 */
using System;

namespace WELVINIA.Framework.Domain.ProgramSetting.Schedule
{
    [Serializable]
    public class FixedDateSingleDayHolidayScheduleBuilder: BuildSingleHolidayScheduleBuilder
    {
        private readonly DateTime FixedDate;
        public FixedDateSingleDayHolidayScheduleBuilder(DateTime fixedDate, string description):base(description)
        {
            this.FixedDate = fixedDate;
            this.Description = description;
        }

        /// <summary>
        /// 祝日情報を構築する
        /// </summary>
        public override void BuildHoliday()
        {
            this.Schedule = new FixedDateSingleDayHolidaySchedule() { Date = FixedDate, Description = Description };
        }
    }
}
