/*
 * Abstract base for one-day holidays that adds only a Substitude reference to another
 * HolidaySchedule. Its constructors pass straight through to HolidaySchedule, whose serialisation
 * neither writes nor reads Substitude.
 */
using System;
using System.Runtime.Serialization;
using WELVINIA.Framework.Domain.ProgramSetting.Program;
using WELVINIA.Infrastructure.Enums;
using WELVINIA.Infrastructure.Validation;
using System.Security.Permissions;

namespace WELVINIA.Framework.Domain.ProgramSetting.Schedule
{
    [Serializable]
    public abstract class SingleHolidaySchedule : HolidaySchedule
    {

        /// <summary>
        /// Gets or sets the HolidaySchedule Substitude.
        /// </summary>
        public HolidaySchedule Substitude { set; get; }


        public SingleHolidaySchedule(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            //do nothing
        }

        public SingleHolidaySchedule() : base()
        {
            //Do nothing
        }

    }
}
