using System;

namespace WELVINIA.Framework.Domain.ProgramSetting.Program
{
    /// <summary>
    /// Time of day (hours, minutes, seconds) on a program timeline.
    /// Hours may reach 24 and beyond (a timeline that starts at the day change time).
    /// </summary>
    [Serializable]
    public class HourInDay : IComparable
    {
        public HourInDay()
        {
        }

        /// <summary>
        /// Create from a count of seconds.
        /// </summary>
        /// <param name="totalSeconds">seconds from 00:00:00</param>
        public HourInDay(int totalSeconds)
        {
            // Hours are not wrapped: 90061 gives 25:01:01. A negative count gives negative parts,
            // for example -90 gives 0 h, -1 min, -30 s.
            this.Hours = totalSeconds / 3600;
            this.Minutes = (totalSeconds % 3600) / 60;
            this.Seconds = totalSeconds % 60;
        }

        public int Hours { get; set; }

        public int Minutes { get; set; }

        public int Seconds { get; set; }

        /// <summary>
        /// 00:00:00
        /// </summary>
        public static HourInDay Min
        {
            get { return new HourInDay(0); }
        }

        /// <summary>
        /// 24:00:00
        /// </summary>
        public static HourInDay Max
        {
            // 86400 seconds; IsInRange uses this as the length of one day.
            get { return new HourInDay(24 * 3600); }
        }

        public int ToSeconds()
        {
            // Parts out of range still add up: 0 h 75 min 0 s gives 4500.
            return this.Hours * 3600 + this.Minutes * 60 + this.Seconds;
        }

        public int ToMinutes()
        {
            return this.Hours * 60 + this.Minutes;
        }

        public HourInDay AddMinutes(int minutes)
        {
            return new HourInDay(this.ToSeconds() + minutes * 60);
        }

        public HourInDay AddSeconds(int seconds)
        {
            return new HourInDay(this.ToSeconds() + seconds);
        }

        public HourInDay Clone()
        {
            return new HourInDay(this.ToSeconds());
        }

        /// <summary>
        /// Seconds from "to" to "from" (from - to).
        /// </summary>
        public static int OffsetAsSeconds(HourInDay from, HourInDay to)
        {
            return from.ToSeconds() - to.ToSeconds();
        }

        /// <summary>
        /// Create from the texts of hours, minutes and seconds; null when one is not a number.
        /// </summary>
        public static HourInDay Parse(string hours, string minutes, string seconds)
        {
            int h, m, s;
            if (int.TryParse(hours, out h) && int.TryParse(minutes, out m) && int.TryParse(seconds, out s))
            {
                // Values are not range-checked, so "0", "75", "0" is kept as 75 minutes.
                return new HourInDay { Hours = h, Minutes = m, Seconds = s };
            }
            return null;
        }

        /// <summary>
        /// "HH:mm"
        /// </summary>
        public string ToHourMinuteString()
        {
            return string.Format("{0:D2}:{1:D2}", this.Hours, this.Minutes);
        }

        /// <summary>
        /// "HH:mm:ss"
        /// </summary>
        public override string ToString()
        {
            // D2 sets only a minimum width: 125 hours prints "125", and a negative part prints
            // with its sign.
            return string.Format("{0:D2}:{1:D2}:{2:D2}", this.Hours, this.Minutes, this.Seconds);
        }

        /// <summary>
        /// The result is negative when b is later than a; the constructor then gives negative
        /// parts.
        /// </summary>
        public static HourInDay operator -(HourInDay a, HourInDay b)
        {
            return new HourInDay(a.ToSeconds() - b.ToSeconds());
        }

        public static bool operator ==(HourInDay a, HourInDay b)
        {
            if (ReferenceEquals(a, b))
                return true;
            if (ReferenceEquals(a, null) || ReferenceEquals(b, null))
                return false;
            // Two times are equal when their totals match, so 0:60:0 equals 1:0:0. GetHashCode
            // uses the same total to stay consistent with this.
            return a.ToSeconds() == b.ToSeconds();
        }

        public static bool operator !=(HourInDay a, HourInDay b)
        {
            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            return this == (obj as HourInDay);
        }

        public override int GetHashCode()
        {
            return this.ToSeconds();
        }

        /// <summary>
        /// Order by time of day (a null is earlier than any time).
        /// </summary>
        public int CompareTo(object obj)
        {
            HourInDay other = obj as HourInDay;
            // A null counts as earlier, so this one sorts after it (1).
            return other == null ? 1 : this.ToSeconds().CompareTo(other.ToSeconds());
        }
    }
}
