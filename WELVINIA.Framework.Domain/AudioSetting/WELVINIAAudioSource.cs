using System;
using System.Collections.ObjectModel;

namespace WELVINIA.Framework.Domain.AudioSetting
{
    /// <summary>
    /// A source the unit can play: an SD message or a playlist.
    /// </summary>
    [Serializable]
    public abstract class WELVINIAAudioSource : WELVINIAAudioFile
    {
        private int frequency;
        private int interval;
        private ObservableCollection<int> frequencys;
        private ObservableCollection<int> intervals;

        /// <summary>
        /// Number of plays
        /// </summary>
        public virtual int Frequency
        {
            get { return frequency; }
            set { SetProperty(ref frequency, value, "Frequency"); }
        }

        /// <summary>
        /// Read-only. The base returns its field as it is; WELVINIAPlayList overrides it to build
        /// the list of choices.
        /// </summary>
        public virtual ObservableCollection<int> Frequencys
        {
            get { return frequencys; }
        }

        /// <summary>
        /// Interval between plays
        /// </summary>
        public int Interval
        {
            get { return interval; }
            set { SetProperty(ref interval, value, "Interval"); }
        }

        public virtual ObservableCollection<int> Intervals
        {
            get { return intervals; }
            set { SetProperty(ref intervals, value, "Intervals"); }
        }

        /// <summary>
        /// ID shown to the user, e.g. MSG001, LIST01
        /// </summary>
        public virtual string ID
        {
            // Empty in the base. Each subclass formats its own ID, as the playlist does with LIST
            // plus two digits.
            get { return string.Empty; }
        }
    }
}
