using System;
using System.Collections.Generic;
using WELVINIA.Infrastructure.MVVM;

namespace WELVINIA.Framework.Domain.ProgramSetting.Program
{
    /// <summary>
    /// One step of a program: a block from Start to End on a timeline (9 bytes on the unit).
    /// </summary>
    [Serializable]
    public abstract class TimeBlockModel : BindableBase
    {
        private HourInDay start;
        private HourInDay end;
        private bool isRegisterEvent;

        protected TimeBlockModel()
        {
        }

        protected TimeBlockModel(bool isRegisterEvent)
        {
            this.IsRegisterEvent = isRegisterEvent;
        }

        public int Id { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// ID of the timeline (target) the block belongs to
        /// </summary>
        public int ControlTargetID { get; set; }

        public int TimelineId { get; set; }

        public HourInDay Start
        {
            get { return start; }
            set { SetProperty(ref start, value); }
        }

        /// <summary>
        /// End of the block; null for a one-shot play
        /// </summary>
        public HourInDay End
        {
            get { return end; }
            set { SetProperty(ref end, value); }
        }

        /// <summary>
        /// Origin of the timeline row (day change time rounded down to the row duration)
        /// </summary>
        public HourInDay StartTime
        {
            get { return StartTimeTimelineRow.StartTimes; }
        }

        /// <summary>
        /// Start as 3 bytes: hours, minutes, seconds
        /// </summary>
        public byte[] StartInBytes
        {
            get { return ToBytes(this.Start); }
            // Setting from bytes builds a new HourInDay; FF FF FF gives null.
            set { this.Start = FromBytes(value); }
        }

        /// <summary>
        /// End as 3 bytes: hours, minutes, seconds (FF FF FF: no end)
        /// </summary>
        public byte[] EndInBytes
        {
            get { return ToBytes(this.End); }
            set { this.End = FromBytes(value); }
        }

        public bool EqualLeft { get; set; }

        public bool EqualRight { get; set; }

        public bool IsRegisterEvent
        {
            get { return isRegisterEvent; }
            set { SetProperty(ref isRegisterEvent, value); }
        }

        /// <summary>
        /// Block this part was split from (GetChilds)
        /// </summary>
        public TimeBlockModel Parent { get; set; }

        /// <summary>
        /// Parts of the block split at the timeline origin (GetChilds)
        /// </summary>
        public List<TimeBlockModel> Childs { get; set; }

        public virtual string HexaColor
        {
            get { return "#FF0005"; }
        }

        /// <summary>
        /// Whether a time lies in the block (a block may run over midnight)
        /// </summary>
        public bool IsInRange(HourInDay time)
        {
            if (time == null || this.Start == null || this.End == null)
            {
                return false;
            }

            int daySeconds = HourInDay.Max.ToSeconds();
            // Folds the time into one day: 25:00:00 becomes 01:00:00, and 24:00:00 becomes 0.
            int seconds = time.ToSeconds() % daySeconds;
            int startSeconds = this.Start.ToSeconds();
            // Only values above 86400 are folded, so an end of exactly 24:00:00 stays 86400 and
            // covers the rest of the day.
            startSeconds = startSeconds > daySeconds ? startSeconds % daySeconds : startSeconds;
            int endSeconds = this.End.ToSeconds();
            endSeconds = endSeconds > daySeconds ? endSeconds % daySeconds : endSeconds;
            // When start <= end the block lies within one day. Otherwise it runs over midnight, so
            // 22:00 to 02:00 contains 01:00 but not 12:00.
            if (startSeconds <= endSeconds)
            {
                return startSeconds <= seconds && seconds <= endSeconds;
            }
            return startSeconds <= seconds || seconds <= endSeconds;
        }

        public abstract byte[] Pack();

        /// <summary>
        /// Derived blocks define the byte layout, which is 9 bytes for a step.
        /// </summary>
        public abstract void UnPack(byte[] byteOfPack, int dataSize);

        /// <summary>
        /// Split the block at the origin of the timeline row into Childs
        /// </summary>
        public virtual void GetChilds()
        {
            // The base leaves an empty list, so Childs is never null after this call.
            this.Childs = new List<TimeBlockModel>();
        }

        private static byte[] ToBytes(HourInDay time)
        {
            if (time == null)
            {
                return new byte[] { 0xFF, 0xFF, 0xFF };
            }
            // Convert.ToByte throws OverflowException for a negative part or a part above 255.
            return new byte[] { Convert.ToByte(time.Hours), Convert.ToByte(time.Minutes), Convert.ToByte(time.Seconds) };
        }

        private static HourInDay FromBytes(byte[] bytes)
        {
            // Only three FF bytes mean no time. A non-null array needs at least 3 bytes.
            if (bytes == null || (bytes[0] == 0xFF && bytes[1] == 0xFF && bytes[2] == 0xFF))
            {
                return null;
            }
            return new HourInDay { Hours = bytes[0], Minutes = bytes[1], Seconds = bytes[2] };
        }
    }
}
