/*
 * A concrete single-day holiday with no members of its own. Both constructors defer to
 * SingleHolidaySchedule, and the serialisation constructor restores the inherited program ID,
 * flags, date and description.
 */
using System;
using System.Runtime.Serialization;
using WELVINIA.Framework.Domain.ProgramSetting.Program;
using System.Security.Permissions;

namespace WELVINIA.Framework.Domain.ProgramSetting.Schedule
{
    [Serializable]
    public class FixedDateSingleDayHolidaySchedule : SingleHolidaySchedule
    {
        public FixedDateSingleDayHolidaySchedule(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            //do nothing
        }

        public FixedDateSingleDayHolidaySchedule() : base()
        {
            //Do nothing
        }
    }
}
