using WELVINIA.Infrastructure.MVVM;

namespace WELVINIA.Framework.Domain.ProgramSetting.Program
{
    /// <summary>
    /// Class cho biết giá trị thời gian của Height mỗi hàng trên TimelineView.
    /// </summary>
    public class StartTimeTimelineRow : BindableBase
    {
        /// <summary>
        /// The duration, change time and snapped start time are static, so every timeline row
        /// shares one value.
        /// </summary>
        private static int duration;
        private static HourInDay startTimes;

		/// <summary>
		/// Call for timelineView Home_changing height
		/// </summary>
		/// <param name="time">Time change now</param>
		public static void SetChangeTime(HourInDay time)
		{
			ChangeTime = time;
			// Copies the change time into a new object, so snapping the minutes below leaves
			// ChangeTime itself unchanged.
			StartTimes = new HourInDay(ChangeTime.ToSeconds());
			// Re-snaps the start time against the current Duration.
			getStarttime();
		}

        /// <summary>
        /// Duration
        /// </summary>
        public static int Duration
        {
            private get
            {
                return duration;
            }
            set
            {
                duration = value;
                // Setting Duration re-snaps the start time against the existing ChangeTime.
                getStarttime();
            }
        }

        /// <summary>
        /// Gets the ChangeTime.
        /// </summary>
        public static HourInDay ChangeTime
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the StartTimes.
        /// </summary>
        public static HourInDay StartTimes
        {
            get
            {
                // Created on first read, so callers never get null even before SetChangeTime runs.
                if (startTimes == null)
                {
                    startTimes = new HourInDay();
                }
                return startTimes;
            }
            private set
            {
                startTimes = value;
            }
        }

        /// <summary>
        /// Gets the starttime.
        /// </summary>
        private static void getStarttime()
        {
            // Snaps the minutes down to a multiple of Duration, e.g. minutes 47 with Duration 15
            // gives 47 / 15 = 3, so 45.
            if (ChangeTime != null)
            {
                if (ChangeTime.Minutes < Duration)
                {
                    StartTimes.Minutes = 0;
                }
                else if (Duration > 0)
                {
                    int c = ChangeTime.Minutes / Duration;
                    StartTimes.Minutes = c * Duration;
                }
                else
                {
                    // A zero or negative Duration falls through to here, which also keeps the
                    // division above from running with zero.
                    StartTimes.Minutes = 0;
                }
            }
        }
    }
}
