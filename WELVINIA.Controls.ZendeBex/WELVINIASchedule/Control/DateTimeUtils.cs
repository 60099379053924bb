/*
 * Finds the weekend days of a month by filtering the ordered day list that DateTimeUtil builds for
 * that month.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELVINIA.Framework.Domain.ProgramSetting.Schedule;

namespace WELVINIA.Controls.WELVINIASchedule.Control
{
    public static class DateTimeUtils
    {
        /// <summary>
        /// The Saturdays and Sundays of the month
        /// </summary>
        public static List<DateTime> GetDatesWeekendOfMonth(int year, int month)
        {
            // Keeps Saturdays and Sundays in date order; a 31-day month that starts on a Saturday
            // gives ten dates.
            return new DateTimeUtil().GetDatesOfMonth(new WELVINIAMonth(month, year))
                .Where(p => p.DayOfWeek == DayOfWeek.Saturday || p.DayOfWeek == DayOfWeek.Sunday).ToList();
        }
    }
}
