/*
 * Background colours for holiday, yearly and weekly schedule entries, kept as string constants of
 * a hash followed by six hex digits.
 */
namespace WELVINIA.Framework.Domain.ProgramSetting.Schedule
{
    public static class ScheduleColorString
    {
        /// <summary>
        /// 祝日登録の背景色(#f06f55)
        /// </summary>
        public const string HolidayColor = "#f06f55";

        /// <summary>
        /// 年間登録の背景色(#ffb619)
        /// </summary>
        public const string YearlyColor = "#ffb619";

        /// <summary>
        /// 週間登録の背景色(#63aae2)
        /// </summary>
        public const string WeeklyColor = "#63aae2";
    }
}
