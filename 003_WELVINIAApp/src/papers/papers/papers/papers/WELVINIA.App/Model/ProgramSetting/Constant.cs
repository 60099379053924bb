using WELVINIA.Framework.Domain.ProgramSetting.Program;
using WELVINIA.Framework.Resources.Properties;
using System;

namespace WELVINIA.App.Model.ProgramSetting
{
    public static class Constant
    {
        public static WELVINIAProgram NO_PRGRAM = new WELVINIAProgram(0, "No Program");
        public static WELVINIAProgram NO_PRGRAM_JP = new WELVINIAProgram(0, "プログラムなし");

        public static String Program = "Program";
        public static String Program_JP = "プログラム";

        public static WELVINIAProgram WEEKLY_PRGRAM = new WELVINIAProgram(255, Resources.LabelWeeklyProgram); 
    }
}
