using System;

namespace WELVINIA.Framework.Domain
{
    /// <summary>
    /// Range of the days of the program schedule.
    /// </summary>
    public static class DateTimeConstant
    {
        /// <summary>
        /// First day of the schedule
        /// </summary>
        public static readonly DateTime StartDate = new DateTime(2015, 1, 1);

        /// <summary>
        /// Last day of the schedule
        /// </summary>
        public static readonly DateTime EndDate = new DateTime(2050, 12, 31);
    }
}
