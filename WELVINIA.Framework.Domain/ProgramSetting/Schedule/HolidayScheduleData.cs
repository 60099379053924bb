/*
 * Wraps a list of HolidaySchedule objects so they serialise as one unit. GetObjectData stores the
 * list under the HolidaySchedules key, and the serialisation constructor reads it back from that
 * same key, so the two names must stay equal.
 */
using System.Runtime.Serialization;
using System;
using System.Collections.Generic;

namespace WELVINIA.Framework.Domain.ProgramSetting.Schedule
{
    [Serializable]
    public class HolidayScheduleData : ISerializable
    {
        public List<HolidaySchedule> HolidaySchedules {get;set;}
        /// <summary>
        /// Keeps the given list by reference without copying it, and accepts null.
        /// </summary>
        public HolidayScheduleData(List<HolidaySchedule> holidayschedules)
        {
            this.HolidaySchedules = holidayschedules;
        }
        #region ISerializable Members
        /// <summary>
        /// Serialize HolidayScheduleData
        /// </summary>
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("HolidaySchedules", HolidaySchedules, typeof(HolidaySchedule));
        }
        #endregion

        /// <summary>
        /// Deserialize HolidayScheduleData
        /// </summary>
        public HolidayScheduleData(SerializationInfo info, StreamingContext context)
        {
            this.HolidaySchedules = (List<HolidaySchedule>)info.GetValue("HolidaySchedules", typeof(List<HolidaySchedule>));
        }
    }
}
