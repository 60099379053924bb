using System.Collections.Generic;
using WELVINIA.Framework.Domain.ProgramSetting.Program;

namespace WELVINIA.App.ViewModel.ProgramSetting.Program
{
    /// <summary>
    /// Hour, minute and second selection of a time in the day ("--" for an empty time when allowed)
    /// </summary>
    public class DateTimeViewModel : ViewModelBase
    {
        /// <summary>
        /// Text of an empty selection
        /// </summary>
        private const string Empty = "--";

        private readonly bool allowEmpty;
        private string displayHeader;
        private string selectedHour;
        private string selectedMinute;
        private string selectedSecond;
        private List<string> hours;
        private List<string> minutes;
        private List<string> seconds;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="allowEmpty">true when the time may be left empty ("--")</param>
        public DateTimeViewModel(bool allowEmpty)
        {
            this.allowEmpty = allowEmpty;
            // Setting null fills the selections with "--" when empty is allowed, otherwise with
            // "00", so they are never null after construction.
            CurrentTime = null;
        }

        /// <summary>
        /// Caption of the time
        /// </summary>
        public string DisplayHeader
        {
            get { return displayHeader; }
            set { SetProperty(ref displayHeader, value, "DisplayHeader"); }
        }

        /// <summary>
        /// Hours to choose from
        /// </summary>
        public List<string> Hours
        {
            // Lists are built on first read. With allowEmpty, "--" sits at index 0 and "00" at
            // index 1; otherwise the index equals the value.
            get { return hours ?? (hours = CreateList(24)); }
        }

        /// <summary>
        /// Minutes to choose from
        /// </summary>
        public List<string> Minutes
        {
            get { return minutes ?? (minutes = CreateList(60)); }
        }

        /// <summary>
        /// Seconds to choose from
        /// </summary>
        public List<string> Seconds
        {
            get { return seconds ?? (seconds = CreateList(60)); }
        }

        public string SelectedHour
        {
            get { return selectedHour; }
            set { SetProperty(ref selectedHour, value, "SelectedHour"); }
        }

        public string SelectedMinute
        {
            get { return selectedMinute; }
            set { SetProperty(ref selectedMinute, value, "SelectedMinute"); }
        }

        public string SelectedSecond
        {
            get { return selectedSecond; }
            set { SetProperty(ref selectedSecond, value, "SelectedSecond"); }
        }

        /// <summary>
        /// The selected time; null when it is empty
        /// </summary>
        public HourInDay CurrentTime
        {
            get
            {
                int hour, minute, second;
                // Any part that is "--" or not a number makes the whole time null; for example
                // "12", "--", "30" gives null.
                if (int.TryParse(SelectedHour, out hour) && int.TryParse(SelectedMinute, out minute) && int.TryParse(SelectedSecond, out second))
                {
                    return new HourInDay { Hours = hour, Minutes = minute, Seconds = second };
                }
                return null;
            }
            set
            {
                if (value == null)
                {
                    // Index 0 is "--" only when empty is allowed, so the fallback here is either
                    // "--" or "00".
                    SelectedHour = allowEmpty ? Empty : Hours[0];
                    SelectedMinute = allowEmpty ? Empty : Minutes[0];
                    SelectedSecond = allowEmpty ? Empty : Seconds[0];
                }
                else
                {
                    // Two digits match the list entries, for example 7 becomes "07".
                    SelectedHour = value.Hours.ToString("00");
                    SelectedMinute = value.Minutes.ToString("00");
                    SelectedSecond = value.Seconds.ToString("00");
                }
                // Raised once after all three parts change, since the setters above only announce
                // their own part.
                OnPropertyChanged("CurrentTime");
            }
        }

        private List<string> CreateList(int count)
        {
            var list = new List<string>();
            if (allowEmpty)
            {
                list.Add(Empty);
            }
            for (int i = 0; i < count; i++)
            {
                list.Add(i.ToString("00"));
            }
            return list;
        }
    }
}
