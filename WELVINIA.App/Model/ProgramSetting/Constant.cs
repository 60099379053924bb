/*
 * Holds the app's program placeholders as references to the framework's schedule constants, along
 * with the program label text in English and Japanese.
 */
using WELVINIA.Framework.Domain.ProgramSetting.Program;
using WELVINIA.Framework.Resources.Properties;
using System;

namespace WELVINIA.App.Model.ProgramSetting
{
    public static class Constant
    {
        public static WELVINIAProgram NO_PRGRAM = Framework.Domain.ProgramSetting.Schedule.Constant.NO_PRGRAM;
        public static WELVINIAProgram NO_PRGRAM_JP = Framework.Domain.ProgramSetting.Schedule.Constant.NO_PRGRAM_JP;

        public static String Program = "Program";
        public static String Program_JP = "プログラム";

        public static WELVINIAProgram WEEKLY_PRGRAM = Framework.Domain.ProgramSetting.Schedule.Constant.WEEKLY_PRGRAM;
    }
}
