/*
 * Derives extra holidays from an existing holiday collection: substitute days carried by single
 * holidays, and days that sit between two holidays two days apart. BuildHoliday runs the
 * substitute pass first and the in-between pass second, and both append to the one schedules list
 * that Schedules returns. Each pass checks dates only against the input collection, so neither
 * pass sees the days the other one adds.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace WELVINIA.Framework.Domain.ProgramSetting.Schedule
{
    public class BuildSubstituteAndSandwichedHolidaySchedule : HolidayScheduleBuilderBase
    {
        private ICollection<HolidaySchedule> scheduledHolidays;
        protected IList<HolidaySchedule> schedules;
        public BuildSubstituteAndSandwichedHolidaySchedule(ICollection<HolidaySchedule> scheduledHolidays, string description)
            : base(description)
        {
            this.scheduledHolidays = scheduledHolidays;
            schedules = new List<HolidaySchedule>();
            
        }

        public IList<HolidaySchedule> Schedules
        {
            get
            {
                return schedules;
            }
        }

        public override void BuildHoliday()
        {
            BuildSubstitues();
            BuildSandwiched();
        }

        private void BuildSandwiched()
        {
            Dictionary<DateTime, HolidaySchedule> entries = new Dictionary<DateTime, HolidaySchedule>();
            foreach (var sh in scheduledHolidays)
            {
                // The indexer is used instead of Add, so a repeated date overwrites the earlier
                // entry instead of throwing.
                entries[sh.Date] = sh;
            }

            foreach (var sh in scheduledHolidays)
            {
                // A holiday on the 3rd and another on the 5th, with none on the 4th, yield an
                // in-between holiday on the 4th.
                if (entries.ContainsKey(sh.Date.AddDays(2)))
                {
                    if (!entries.ContainsKey(sh.Date.AddDays(1)))
                    {
                        schedules.Add(new SandwichedDaySingleDayHoliday(){Date= sh.Date.AddDays(1), Description = Description});
                    }
                }
            }
        }
        private void BuildSubstitues()
        {
            var holidaysForShiftDate = scheduledHolidays.Where(s => s is SingleHolidaySchedule && ((SingleHolidaySchedule)s).Substitude != null).Select(s => ((SingleHolidaySchedule)s).Substitude).AsEnumerable();
            if (holidaysForShiftDate != null && holidaysForShiftDate.Count() > 0)
            {
                foreach (var schedule in holidaysForShiftDate)
                {
                    // The substitute object itself moves forward one day at a time until no input
                    // holiday has its exact DateTime. A substitute on a Monday that is already a
                    // holiday ends up on Tuesday. The change also shows through the source
                    // holiday's Substitude, since that is the same object.
                    while (IsExistHoliday(schedule))
                    {
                        schedule.Date = schedule.Date.AddDays(1);
                    }
                    schedule.Description = Description;
                    schedules.Add(schedule);
                }
            }
        }
        private bool IsExistHoliday(HolidaySchedule schedule)
        {
            return scheduledHolidays.FirstOrDefault(s => s.Date == schedule.Date) != null;
        }
    }
}
