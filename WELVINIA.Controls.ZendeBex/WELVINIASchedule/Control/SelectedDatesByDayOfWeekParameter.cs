using System;
using System.Windows.Controls;

namespace WELVINIA.Controls.WELVINIASchedule.Control
{
    /// <summary>
    /// Parameter of the commands run when a day-of-week title of the calendar is clicked
    /// </summary>
    public class SelectedDatesByDayOfWeekParameter
    {
        /// <summary>
        /// Day of the clicked title, worked out from its column and the calendar's FirstDayOfWeek.
        /// </summary>
        public DayOfWeek DayOfWeek { get; set; }

        /// <summary>
        /// The selected dates of the calendar
        /// </summary>
        public SelectedDatesCollection SelectedDates { get; set; }
    }
}
