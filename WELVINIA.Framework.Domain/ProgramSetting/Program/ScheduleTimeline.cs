using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using WELVINIA.Infrastructure.MVVM;

namespace WELVINIA.Framework.Domain.ProgramSetting.Program
{
    /// <summary>
    /// One timeline (row) of a program: the blocks for one control target.
    /// </summary>
    [Serializable]
    public abstract class ScheduleTimeline : BindableBase
    {
        private ObservableCollection<TimeBlockModel> timelines;
        private int controlTargetID;

        public ObservableCollection<TimeBlockModel> Timelines
        {
            get { return timelines; }
            set { SetProperty(ref timelines, value); }
        }

        /// <summary>
        /// Each block carries its own ControlTargetID, and Pack writes the block's value, not this
        /// one.
        /// </summary>
        public int ControlTargetID
        {
            get { return controlTargetID; }
            set { SetProperty(ref controlTargetID, value); }
        }

        /// <summary>
        /// The 9-byte steps of the blocks
        /// </summary>
        public byte[] Pack()
        {
            // Blocks are written back to back in collection order with no count. A null collection
            // gives an empty array, and three 9-byte blocks give 27 bytes.
            List<byte> result = new List<byte>();
            if (this.Timelines != null)
            {
                foreach (TimeBlockModel block in this.Timelines)
                {
                    result.AddRange(block.Pack());
                }
            }
            return result.ToArray();
        }
    }

    /// <summary>
    /// Timeline that plays audio sources
    /// </summary>
    [Serializable]
    public class PlayAudioSourceScheduleTimeline : ScheduleTimeline
    {
    }

    /// <summary>
    /// Timeline of an external control output
    /// </summary>
    [Serializable]
    public class ControlExternalOutputScheduleTimeline : ScheduleTimeline
    {
    }

    /// <summary>
    /// Timeline of the output volume
    /// </summary>
    [Serializable]
    public class VolumeControlScheduleTimeline : ScheduleTimeline
    {
    }

    /// <summary>
    /// Timeline that controls another unit
    /// </summary>
    [Serializable]
    public class ControlOtherWELVINIAScheduleTimeline : ScheduleTimeline
    {
    }
}
