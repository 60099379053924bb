using System;

namespace WELVINIA.Framework.Domain.ProgramSetting.Schedule
{
    public class WELVINIAMonth
    {
        public int Month { get; set; }
        public int Year { get; set; }

        public WELVINIAMonth()
        {
        }

        /// <summary>
        /// The month is expected to be in the range 1 to 12.
        /// </summary>
        public WELVINIAMonth(int m, int y)
        {
            this.Month = m;
            this.Year = y;
        }

        /// <summary>
        /// Lấy ra tháng trước của tháng hiện tại.
        /// </summary>
        public static WELVINIAMonth PreviousMonth(WELVINIAMonth m)
        {
            // A null input gives null rather than throwing.
            if (m == null)
            {
                return null;
            }

            WELVINIAMonth month = new WELVINIAMonth();

            // January wraps to December of the previous year, e.g. (1, 2024) gives (12, 2023).
            if (m.Month == 1)
            {
                month.Month = 12;
                month.Year = m.Year - 1;
            }
            else
            {
                month.Month = m.Month - 1;
                month.Year = m.Year;
            }

            return month;
        }
        /// <summary>
        /// Lấy ra tháng sau của tháng hiện tại.
        /// </summary>
        public static WELVINIAMonth NextMonth(WELVINIAMonth m)
        {
            if (m == null)
            {
                return null;
            }

            WELVINIAMonth month = new WELVINIAMonth();

            // December wraps to January of the next year, e.g. (12, 2023) gives (1, 2024).
            if (m.Month == 12)
            {
                month.Month = 1;
                month.Year = m.Year + 1;
            }
            else
            {
                month.Month = m.Month + 1;
                month.Year = m.Year;
            }

            return month;
        }

        /// <summary>
        /// Cộng số tháng vào tháng hiện tại.
        /// </summary>
        /// <param name="m">tham chiếu đến tháng hiện tại.</param>
        /// <param name="month">tham chiếu đến giá trị cần cộng.</param>
        public static WELVINIAMonth AddMonth(WELVINIAMonth m, int month)
        {
            if (m == null)
            {
                return null;
            }
            // Uses day 1 so any month can be shifted without day overflow. A negative count moves
            // backwards, e.g. (11, 2023) plus 3 gives (2, 2024). A month outside 1 to 12 throws
            // ArgumentOutOfRangeException.
            DateTime date = new DateTime(m.Year, m.Month, 1);
            DateTime dateAdded = date.AddMonths(month);
            WELVINIAMonth result = new WELVINIAMonth(dateAdded.Month, dateAdded.Year);
            return result;
        }

        /// <summary>
        /// Lấy ra tháng hiện tại.
        /// </summary>
        public static WELVINIAMonth GetCurrentMonth()
        {
            // Uses local time, not UTC.
            DateTime now = DateTime.Now;
            return new WELVINIAMonth(now.Month, DateTime.Now.Year);
        }
    }


}
