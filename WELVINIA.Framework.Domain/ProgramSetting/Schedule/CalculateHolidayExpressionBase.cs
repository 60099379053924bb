/*
 * Base for expressions whose Interpret returns true or false for a HolidaySchedule.
 */
namespace WELVINIA.Framework.Domain.ProgramSetting.Schedule
{
    public abstract class CalculateHolidayExpressionBase
    {
        public abstract bool Interpret(HolidaySchedule schedule); 
    }
}
