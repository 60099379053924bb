/*
 * Holds a start position inside a known Duration as hour, minute, second and 100 ms parts, and
 * builds the option lists a picker binds to so that no part can pass the Duration's end. Setting
 * Time splits the milliseconds into parts. Setting any part rebuilds the lists of the smaller
 * parts and re-clamps them, each setter triggering the next, down to StartMilliSecond, which
 * recomputes Time and raises ChangeTimes. Duration must be set before Init, which fills all four
 * lists from the current start parts.
 */
using WELVINIA.Infrastructure.MVVM;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace WELVINIA.App.ViewModel.AudioSetting
{
    public class TimeTrimmingFileViewModel: ViewModelBase
    {
        #region EVENT REGION

        /// <summary>
        /// Raised at the end of the Time setter and by every StartMilliSecond set; because the part
        /// setters cascade down to StartMilliSecond, one Time assignment raises it several times.
        /// </summary>
        public event Action ChangeTimes;

        #endregion EVENT REGION

        #region FIELD REGION

        /// <summary>
        /// Start position in milliseconds; the part setters write this field directly, bypassing
        /// the Time setter, then raise a change notice for Time.
        /// </summary>
        double time;
        ObservableCollection<int> hours;
        ObservableCollection<int> minutes;
        ObservableCollection<int> seconds;
        Dictionary<int, int> milliseconds;
        int startHour;
        int startMinute;
        int startSecond;
        int startMilliSecond;
        TimeSpan duration;

        #endregion FIELD REGION

        #region CONSTRACTOR REGION

        public TimeTrimmingFileViewModel()
        {
        }

        #endregion CONSTRACTOR REGION

        #region PROPERTIES REGION

        public double Time
        {
            set 
            {
                SetProperty(ref time, value);
                TimeSpan ts = TimeSpan.FromMilliseconds(time);
                StartHour = ts.Hours;
                StartMinute = ts.Minutes;
                StartSecond = ts.Seconds;
                // Milliseconds are cut to whole 100 ms steps to match the MilliSeconds list, e.g.
                // 1,234,567 ms gives 0 h, 20 min, 34 s and 500 ms.
                StartMilliSecond = (ts.Milliseconds / 100)*100;
                if (ChangeTimes != null) ChangeTimes();
            }            
            // After the part setters have run, time holds the rebuilt value, so setting 1,234,567
            // reads back as 1,234,500.
            get { return Math.Round(time,3); }
        }
        public ObservableCollection<int> Hours
        {
            set { SetProperty(ref hours, value ); }
            get { return hours; }
        }

        public ObservableCollection<int> Minutes
        {
            set { SetProperty(ref minutes, value); }
            get { return minutes; }
        }

        public ObservableCollection<int> Seconds
        {
            set { SetProperty(ref seconds, value); }
            get { return seconds; }
        }

        public Dictionary<int, int> MilliSeconds
        {
            set { SetProperty(ref milliseconds, value); }
            get { return milliseconds; }
        }
        public int StartHour
        {
            set
            {
                SetProperty(ref startHour, value);
                // Rebuilds time without milliseconds; the cascade below ends in the
                // StartMilliSecond setter, which adds them back.
                time = new TimeSpan(StartHour, startMinute, startSecond).TotalMilliseconds;
                // Minutes are capped at Duration.Minutes only on the Duration's last hour.
                // StartMinute resets to 0 when it falls outside the new list, and assigning it
                // always runs its setter, so the seconds and milliseconds lists are rebuilt too.
                Minutes = value == Duration.Hours ? Generate(Duration.Minutes) : Generate(59);
                StartMinute = StartMinute < Minutes.Count ? StartMinute : 0;                  
                OnPropertyChanged("Time");              
                
            }
            get { return startHour; }
        }
        public int StartMinute
        {
            set
            {
                SetProperty(ref startMinute, value);
                time = new TimeSpan(StartHour, startMinute, startSecond).TotalMilliseconds;
                Seconds = (StartHour == Duration.Hours && value == Duration.Minutes) ? Generate(Duration.Seconds) : Generate(59);         
                StartSecond = StartSecond < Seconds.Count ? StartSecond : 0;
                OnPropertyChanged("Time");                
            }
            get { return startMinute; }
        }
        public int StartSecond
        {
            set 
            {
                SetProperty(ref startSecond, value);
                time = new TimeSpan(StartHour, startMinute, startSecond).TotalMilliseconds;
                MilliSeconds = (StartHour == Duration.Hours && startMinute == Duration.Minutes && value == Duration.Seconds) ? GenerateMilli(Duration.Milliseconds / 100) : GenerateMilli(9);
                // Scales the milliseconds to a list key: with Duration.Milliseconds 300 the keys
                // are 0–3, so 300 (3) is kept and 400 (4) resets to 0.
                StartMilliSecond = StartMilliSecond*0.01 < MilliSeconds.Count ? StartMilliSecond : 0;
                OnPropertyChanged("Time");
            }
            get { return startSecond;}
        }

        public int StartMilliSecond
        {
            set
            {
                SetProperty(ref startMilliSecond, value);
                time = new TimeSpan(0, StartHour, startMinute, startSecond, StartMilliSecond).TotalMilliseconds;
                OnPropertyChanged("Time");
                if (ChangeTimes != null) ChangeTimes();
            }
            get { return startMilliSecond; }
        }

        public TimeSpan Duration
        {
            set 
            {
                // Truncates to a whole 100 ms: 12,345.6 ms becomes 12,345, then 123 by integer
                // division, then 12,300.
                value = TimeSpan.FromMilliseconds((int)(value.TotalMilliseconds * 1) / 100*100);
                SetProperty(ref duration , value);
            }
            get { return duration; }
        }
        #endregion PROPERTIES REGION

        #region PRIVATE REGION

        /// <summary>
        /// Returns 0 through max inclusive, so Generate(59) gives 60 entries.
        /// </summary>
        ObservableCollection<int> Generate(int max)
        {
            ObservableCollection<int> outList = new ObservableCollection<int>();
            for (int i = 0; i <= max; i++)
            {
                outList.Add(i);
            }
            return outList;
        }
        Dictionary<int,int> GenerateMilli(int max)
        {
            Dictionary<int ,int> outList = new Dictionary<int ,int>();
            for (int i = 0; i <= max; i++)
            {
                outList.Add(i, i*100);
            }
            return outList;
        }

        #endregion PRIVATE REGION
        #region PUBLIC REGION
        /// <summary>
        /// Replaces all four lists and fills them directly, without the setter cascade; every bound
        /// comes from Duration, so Duration must already be set.
        /// </summary>
        public void Init()
        {
            ///init list hour
            Hours = new ObservableCollection<int>();
            Minutes = new ObservableCollection<int>();
            Seconds = new ObservableCollection<int>();
            MilliSeconds = new Dictionary<int, int>();
            // Hours run to TotalHours inclusive, so a Duration of 1 h 30 min (1.5) gives 0 and 1.
            for (int index = 0; index <= Duration.TotalHours; index++)
            {
                Hours.Add(index);
            }
            double maxMinute = ( StartHour == Duration.Hours) ? Duration.Minutes : 59;
            for (int index = 0; index <= maxMinute; index++)
            {
                Minutes.Add(index);
            }
            double maxSecond = (StartHour == Duration.Hours && StartMinute == Duration.Minutes) ? Duration.Seconds : 59;
            for (int index = 0; index <= maxSecond; index++)
            {
                Seconds.Add(index);
            }
            double maxMilli = (StartHour == Duration.Hours && StartMinute == Duration.Minutes && StartSecond == Duration.Seconds) ? Duration.Milliseconds / 100 : 9;
            for (int index = 0; index <= maxMilli; index++)
            {
                if (index * 100 < 1000)
                {
                    MilliSeconds.Add(index, index*100);
                }
            }
        }
        #endregion PUBLIC REGION
    }
}
