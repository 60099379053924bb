/*
 * Defines builders for holiday schedules: a base that keeps a description and requires
 * BuildHoliday, and a single-holiday builder. The single-holiday builder's Schedule setter gives a
 * Sunday date a substitute day on the following Monday.
 */
using System;
using WELVINIA.Framework.Domain.AudioSetting;
using WELVINIA.Framework.Domain.ProgramSetting.Program;
using WELVINIA.Infrastructure.MVVM;

namespace WELVINIA.Framework.Domain.ProgramSetting.Schedule
{
    public abstract class HolidayScheduleBuilderBase
    {
        protected string Description;

        protected HolidayScheduleBuilderBase(string description)
        {
            this.Description = description;
        }

        public abstract void BuildHoliday();
    }

    public abstract class BuildSingleHolidayScheduleBuilder : HolidayScheduleBuilderBase
    {
        protected BuildSingleHolidayScheduleBuilder(string description)
            : base(description)
        {
        }

        #region Holiday

        private HolidaySchedule schedule;
        public HolidaySchedule Schedule
        {
            get { return schedule; }
            set
            {
                // A Sunday date requires a SingleHolidaySchedule, since the value is cast to it. A
                // Sunday holiday gets a SubstitudeDaySingleDayHoliday dated the next day, while
                // dates on other weekdays are stored unchanged.
                schedule = value;
                if (schedule.Date.DayOfWeek == DayOfWeek.Sunday)
                {
                    ((SingleHolidaySchedule)schedule).Substitude = new SubstitudeDaySingleDayHoliday()
                    {
                        Date = schedule.Date.AddDays(1)
                    };
                }
            }
        }
        #endregion

    }
}
