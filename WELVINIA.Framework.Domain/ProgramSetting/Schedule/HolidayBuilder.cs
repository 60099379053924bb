/*
 * Builds the default holiday calendar for a range of years. For each year it creates one rule
 * builder per single-day holiday and runs it. The collected days go to the
 * substitute-and-sandwiched step, which derives extra days from them. Those extra days are
 * appended and the year's list is sorted by date. Years are built one at a time in ascending
 * order, so the result is ordered by date within each year and by year overall.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace WELVINIA.Framework.Domain.ProgramSetting.Schedule
{
    /// <summary>
    /// Builds the default holidays (national holidays of Japan, substitute holidays and
    /// sandwiched days) of a range of years from the holiday rule builders.
    /// </summary>
    public class HolidayBuilder
    {
        /// <summary>
        /// Build the holidays of the years from..to (both included).
        /// </summary>
        /// <param name="from">first year</param>
        /// <param name="to">last year</param>
        /// <returns>holidays ordered by year</returns>
        public List<HolidaySchedule> BuildHolidaysForYears(int from, int to)
        {
            // If from is greater than to, the loop never runs and an empty list is returned.
            var holidays = new List<HolidaySchedule>();
            for (int year = from; year <= to; year++)
            {
                holidays.AddRange(BuildHolidaysForYear(year));
            }
            return holidays;
        }

        /// <summary>
        /// Each year is built on its own, so derived days come only from that year's single-day
        /// holidays.
        /// </summary>
        private List<HolidaySchedule> BuildHolidaysForYear(int year)
        {
            var builders = new List<BuildSingleHolidayScheduleBuilder>();
            builders.Add(new FixedDateSingleDayHolidayScheduleBuilder(new DateTime(year, 1, 1), "元日"));
            builders.Add(new FixedDayOfWeekSingleDayHolidayBuilder(year, DayOfWeek.Monday, 2, 1, "成人の日"));
            builders.Add(new FixedDateSingleDayHolidayScheduleBuilder(new DateTime(year, 2, 11), "建国記念の日"));
            // The 2-23 entry starts in 2020 and the 12-23 entry below ends in 2018, so a 2019
            // calendar contains neither date.
            if (year >= 2020)
            {
                builders.Add(new FixedDateSingleDayHolidayScheduleBuilder(new DateTime(year, 2, 23), "天皇誕生日"));
            }
            builders.Add(new SpringDayAnuallySingleDayHolidayBuilder(year, "春分の日"));
            builders.Add(new FixedDateSingleDayHolidayScheduleBuilder(new DateTime(year, 4, 29), "昭和の日"));
            builders.Add(new FixedDateSingleDayHolidayScheduleBuilder(new DateTime(year, 5, 3), "憲法記念日"));
            builders.Add(new FixedDateSingleDayHolidayScheduleBuilder(new DateTime(year, 5, 4), "みどりの日"));
            builders.Add(new FixedDateSingleDayHolidayScheduleBuilder(new DateTime(year, 5, 5), "こどもの日"));
            builders.Add(new FixedDayOfWeekSingleDayHolidayBuilder(year, DayOfWeek.Monday, 3, 7, "海の日"));
            // Added only from 2016, so a 2015 calendar has no 8-11 entry.
            if (year >= 2016)
            {
                builders.Add(new FixedDateSingleDayHolidayScheduleBuilder(new DateTime(year, 8, 11), "山の日"));
            }
            builders.Add(new FixedDayOfWeekSingleDayHolidayBuilder(year, DayOfWeek.Monday, 3, 9, "敬老の日"));
            builders.Add(new AutumnDayAnnuallySingleDayHolidayBuilder(year, "秋分の日"));
            // One builder serves both periods: only the description changes at 2020, not the date
            // rule.
            builders.Add(new FixedDayOfWeekSingleDayHolidayBuilder(year, DayOfWeek.Monday, 2, 10, year >= 2020 ? "スポーツの日" : "体育の日"));
            builders.Add(new FixedDateSingleDayHolidayScheduleBuilder(new DateTime(year, 11, 3), "文化の日"));
            builders.Add(new FixedDateSingleDayHolidayScheduleBuilder(new DateTime(year, 11, 23), "勤労感謝の日"));
            if (year <= 2018)
            {
                builders.Add(new FixedDateSingleDayHolidayScheduleBuilder(new DateTime(year, 12, 23), "天皇誕生日"));
            }

            var holidays = new List<HolidaySchedule>();
            // Each builder is run with BuildHoliday before its Schedule is read.
            foreach (var builder in builders)
            {
                builder.BuildHoliday();
                holidays.Add(builder.Schedule);
            }

            // substitute holidays (a holiday on Sunday) and days between two holidays
            var substituteAndSandwiched = new BuildSubstituteAndSandwichedHolidaySchedule(holidays, Constant.Substitue_JP);
            substituteAndSandwiched.BuildHoliday();
            // Only sandwiched days get this fixed description; substitute days keep the
            // description the step gave them.
            foreach (var schedule in substituteAndSandwiched.Schedules.OfType<SandwichedDaySingleDayHoliday>())
            {
                schedule.Description = "国民の休日";
            }

            holidays.AddRange(substituteAndSandwiched.Schedules);
            // OrderBy on Date merges the appended derived days into the fixed ones.
            return holidays.OrderBy(h => h.Date).ToList();
        }
    }
}
