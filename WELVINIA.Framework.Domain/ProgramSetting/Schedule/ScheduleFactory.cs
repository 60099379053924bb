using WELVINIA.Framework.Resources;

namespace WELVINIA.Framework.Domain.ProgramSetting.Schedule
{
    public class ScheduleFactory
    {
        /// <summary>
        /// Factory method for create. Create WELVINIA Schedule model.
        /// </summary>
        /// <param name="kind">Key identifer including database Kind.</param>
        public static WELVINIAScheduleModel CreateSchedule(byte kind)
        {
            // Kind 1 is yearly, 2 is weekly and 3 is holiday. Any other kind gives null, so
            // callers must check the result.
            switch (kind)
            {
                case 1:
                    return new YearlySchedule();
                case 3:
                    return new HolidaySchedule();
                case 2:
                    return new WeeklySchedule();
                default:
                    return null;
            }
        }
    }
}
