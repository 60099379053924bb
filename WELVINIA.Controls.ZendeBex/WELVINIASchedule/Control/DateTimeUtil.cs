using System;
using System.Collections.Generic;
using System.Linq;
using WELVINIA.Framework.Domain.ProgramSetting.Schedule;

namespace WELVINIA.Controls.WELVINIASchedule.Control
{
    /// <summary>
    /// Date helpers of the schedule calendar
    /// </summary>
    public class DateTimeUtil
    {
        /// <summary>
        /// Number of days from start to date: the index of date in a list of days that begins at start
        /// </summary>
        public int GetNumberDay(DateTime start, DateTime date)
        {
            // Time of day is ignored on both sides: start 3 Jan 22:00 and date 5 Jan 01:00 give 2.
            // A date before start gives a negative number.
            return (date.Date - start.Date).Days;
        }

        public DateTime FirstDayOfMonth(DateTime date)
        {
            // The time of day is dropped.
            return new DateTime(date.Year, date.Month, 1);
        }

        public DateTime LastDayOfMonth(DateTime date)
        {
            // Works for any month length: 10 Feb 2024 gives 1 Mar 2024, and one day less is 29 Feb
            // 2024.
            return FirstDayOfMonth(date).AddMonths(1).AddDays(-1);
        }

        /// <summary>
        /// Every day of the month, in order
        /// </summary>
        public IEnumerable<DateTime> GetDatesOfMonth(WELVINIAMonth month)
        {
            DateTime first = new DateTime(month.Year, month.Month, 1);
            return GetListDateBetweenStartAndEnd(first, LastDayOfMonth(first));
        }

        /// <summary>
        /// The days of the month that fall on the day of week
        /// </summary>
        public IEnumerable<DateTime> ChooseDay(DayOfWeek day, WELVINIAMonth month)
        {
            return GetDatesOfMonth(month).Where(p => p.DayOfWeek == day).ToList();
        }

        /// <summary>
        /// The days from start to end (both included) that fall on the day of week
        /// </summary>
        public List<DateTime> GetListDateBetweenStartAndEnd(DateTime start, DateTime end, DayOfWeek day)
        {
            return GetListDateBetweenStartAndEnd(start, end).Where(p => p.DayOfWeek == day).ToList();
        }

        public List<DateTime> AddTwoListDates(List<DateTime> first, List<DateTime> second)
        {
            // Duplicates are dropped. The result is the dates of first in order, then those of
            // second not already in first.
            return first.Union(second).ToList();
        }

        private List<DateTime> GetListDateBetweenStartAndEnd(DateTime start, DateTime end)
        {
            List<DateTime> dates = new List<DateTime>();
            // Both ends are taken as whole days, so the day of end is included whatever its time.
            // An end before start gives an empty list.
            for (DateTime date = start.Date; date <= end.Date; date = date.AddDays(1))
            {
                dates.Add(date);
            }
            return dates;
        }
    }
}
