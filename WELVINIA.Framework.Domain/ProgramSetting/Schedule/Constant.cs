/*
 * Shared lookup values for schedules: placeholder programs, English and Japanese day labels, day
 * indexes, menu and field labels, and the largest day of a month. The two programs with ID 0x00
 * and the one with ID 0xff are built from localised resource text when the class is first used.
 * WELVINIAScheduleModel.Program falls back to NO_PRGRAM when a schedule has no program object and
 * an ID of 0.
 */
using System;
using Program_Of_Schedule = WELVINIA.Framework.Domain.ProgramSetting.Program.WELVINIAProgram;
using WELVINIA.Framework.Resources.Properties;

namespace WELVINIA.Framework.Domain.ProgramSetting.Schedule
{
    public static class Constant
    {
        /// <summary>
        /// No Program
        /// </summary>
        public static Program_Of_Schedule NO_PRGRAM = new Program_Of_Schedule(0x00, Resources.Properties.Resources.NoProgram);

        /// <summary>
        /// Weekly program
        /// </summary>
        public static Program_Of_Schedule WEEKLY_PRGRAM = new Program_Of_Schedule(0xff, Resources.Properties.Resources.LabelWeeklyProgram);

        /// <summary>
        /// No Program JP
        /// </summary>
        public static Program_Of_Schedule NO_PRGRAM_JP = new Program_Of_Schedule(0x00, Resources.Properties.Resources.NoProgram);
        /// <summary>
        /// Two-letter day labels. The _JP fields below hold the matching Japanese labels in the
        /// same Sunday-first order.
        /// </summary>
        public static string SUN = "Su";
        public static string MON = "Mo";
        public static string TUE = "Tu";
        public static string WED = "We";
        public static string THU = "Th";
        public static string FRI = "Fr";
        public static string SAT = "Sa";

        public static string SUN_JP = "日";
        public static string MON_JP = "月";
        public static string TUE_JP = "火";
        public static string WED_JP = "水";
        public static string THU_JP = "木";
        public static string FRI_JP = "金";
        public static string SAT_JP = "土";

        /// <summary>
        /// Sunday-first indexes from 0 to 6, the same numbering that System.DayOfWeek uses.
        /// </summary>
        public static int SUN_INT = 0;
        public static int MON_INT = 1;
        public static int TUE_INT = 2;
        public static int WED_INT = 3;
        public static int THU_INT = 4;
        public static int FRI_INT = 5;
        public static int SAT_INT = 6;

        /// <summary>
        /// A String Table which can be read by menuStrips.
        /// </summary>
        public static string Program = "Program";
        public static string Program_JP = "プログラム";

        /// <summary>
        /// Field labels
        /// </summary>
        public static string Fixed_JP = "単年";
        public static string Single_JP = "固定日指定";
        public static string Period_JP = "期間";
        public static string DayOfWeek_JP = "曜日";
        public static string Public_JP = "祝日";
        public static string Substitue_JP = "振替休日";
        public static string Private_JP = "個別";
        public static string Repeat_JP = "毎年";

        /// <summary>
        /// The only const here. Its value is copied into callers at build time, while the other
        /// members are static fields read at run time.
        /// </summary>
        public const Int32 MaximumDayOfMonth = 31;
    }
}
