/*
 * Finds one occurrence of a weekday in a month, such as the second Monday, and stores it as a
 * single-day holiday. The week number, month and weekday number are recorded as bytes.
 * BuildHoliday scans the month from day 1, counts the matching weekdays, and returns at the first
 * date that settles the result.
 */
using System;

namespace WELVINIA.Framework.Domain.ProgramSetting.Schedule
{
    [Serializable]
    public class FixedDayOfWeekSingleDayHolidayBuilder: BuildSingleHolidayScheduleBuilder
    {
        private int Year;
        private DayOfWeek DayOfWeek;
        private int Month;
        private int WeekOfMonth;
        public FixedDayOfWeekSingleDayHolidayBuilder(int year, DayOfWeek dayOfWeek, int weekOfMonth, int month, string description)
            : base(description)
        {
            this.DayOfWeek = dayOfWeek;
            this.WeekOfMonth = weekOfMonth;
            this.Month = month;
            this.Year = year;
        }
        public override void BuildHoliday()
        {
            // weeks is the ordinal of the next matching weekday. For Mondays in January 2024 with
            // WeekOfMonth 2, the scan skips Jan 1 and returns Jan 8.
            int weeks = 1;
            // DaysInMonth throws for a month outside 1 to 12, before any date is built.
            var lastDayOfMonth = DateTime.DaysInMonth(Year, Month);
            for (int i = 1; i <= lastDayOfMonth; i++)
            {
                var date =new DateTime(Year, Month, i);
                if (date.DayOfWeek == DayOfWeek)
                {
                    if (WeekOfMonth == weeks)
                    {
                        this.Schedule = new FixedDayOfWeekSingleDayHoliday()
                        {
                            Date = date,
                            Description = Description,
                            ProgramID = 0,
                            Week=Convert.ToByte(weeks),
                            Month=Byte.Parse(Month.ToString()), 
                            Day=Byte.Parse(((int)DayOfWeek).ToString())
                        };
                        return;
                    }
                    else
                    {
                        weeks++;
                        // Reaching 5 means four occurrences went by without a match. Any
                        // WeekOfMonth outside 1 to 4 therefore resolves here to the last
                        // occurrence of the weekday in the month.
                        if (weeks == 5)
                        {
                            var newDate = date.AddDays(7);
                            // For the Mondays of May 2024 (6, 13, 20, 27), a fifth Monday would be
                            // June 3, so the else branch picks May 27.
                            if (newDate.Month == date.Month)
                            {
                                this.Schedule = new FixedDayOfWeekSingleDayHoliday()
                                {
                                    Date = newDate,
                                    Description = Description,
                                    ProgramID = 0,
                                    Week = Convert.ToByte(weeks),
                                    Month = Byte.Parse(Month.ToString()),
                                    Day = Byte.Parse(((int)DayOfWeek).ToString())
                                };
                                return;
                            }
                            else
                            {
                                // Week is stored as 5 here even though this date is the fourth
                                // occurrence.
                                this.Schedule = new FixedDayOfWeekSingleDayHoliday()
                                {
                                    Date = date,
                                    Description = Description,
                                    ProgramID = 0,
                                    Week = Convert.ToByte(weeks),
                                    Month = Byte.Parse(Month.ToString()),
                                    Day = Byte.Parse(((int)DayOfWeek).ToString())
                                };
                                return;
                            }
                        }
                    }
                }
            }
        }
    }
}
