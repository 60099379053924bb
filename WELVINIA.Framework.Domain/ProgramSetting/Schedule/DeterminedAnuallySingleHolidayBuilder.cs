/*
 * Computes a holiday whose day within a fixed month changes by year, and stores it as a single-day
 * schedule. The abstract base keeps the year and asks a subclass for the month and the day number.
 * BuildHoliday then sets Schedule with ProgramID 0. The two subclasses supply a March formula and
 * a September formula.
 */
using System;

namespace WELVINIA.Framework.Domain.ProgramSetting.Schedule
{
    [Serializable]
    public abstract class DetermintedAnuallySingleDayHolidayBuilder: BuildSingleHolidayScheduleBuilder
    {
        protected readonly int Year;
        protected DetermintedAnuallySingleDayHolidayBuilder(int year, string description)
            : base(description)
        {
            this.Year = year;
            this.Description = description;
        }
       
        public override void BuildHoliday()
        {
            // The DateTime constructor throws if the computed day falls outside the month.
            var day = CalculateDay();
            this.Schedule = new DetermintedAnnuallySingleDayHoliday()
            {
                 Date= new DateTime(Year, Month, day),
                 Description = Description,
                 ProgramID = 0
            };
        }

        protected abstract int CalculateDay(); 
        protected abstract int Month { get; }
    }

    [Serializable]
    public class SpringDayAnuallySingleDayHolidayBuilder : DetermintedAnuallySingleDayHolidayBuilder
    {
        public SpringDayAnuallySingleDayHolidayBuilder(int year, string description)
            : base(year, description)
        {
        }

        protected override int CalculateDay()
        {
            // The cast drops the fraction, and the second term uses integer division. For 2024:
            // 20.8431 + 0.242194 × 44 ≈ 31.50, truncated to 31, minus 44 / 4 = 11, gives March 20.
            return (int)(20.8431 + 0.242194 * (Year - 1980)) - ((Year - 1980) / 4);
        }

        protected override int Month
        {
            get { return 3; }
        }
    }

    [Serializable]
    public class AutumnDayAnnuallySingleDayHolidayBuilder : DetermintedAnuallySingleDayHolidayBuilder
    {
        public AutumnDayAnnuallySingleDayHolidayBuilder(int year, string description)
            : base(year, description)
        {
        }

        protected override int CalculateDay()
        {
            // This follows the same pattern as the March formula. For 2024: 23.2488 + 10.6565 ≈
            // 33.91, truncated to 33, minus 11, gives September 22.
            return (int)(23.2488 + 0.242194 * (Year - 1980)) - ((Year - 1980) / 4);
        }

        protected override int Month
        {
            get { return 9; }
        }
    }

}
