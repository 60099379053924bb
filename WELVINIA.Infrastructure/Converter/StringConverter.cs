namespace WELVINIA.Infrastructure.Converter
{
    /// <summary>
    /// Texts of audio values for the CSV output of the settings.
    /// </summary>
    public static class StringConverter
    {
        /// <summary>
        /// Duration in milliseconds as hh:mm:ss.f.
        /// </summary>
        public static string GetDurationString(double duration)
        {
            return System.TimeSpan.FromMilliseconds(duration).ToString(@"hh\:mm\:ss\.f");
        }

        /// <summary>
        /// Size in bytes as kilobytes (rounded up).
        /// </summary>
        public static string GetSizeString(long size)
        {
            return ((size + 1023) / 1024).ToString("#,0") + "KB";
        }

        /// <summary>
        /// Play count.
        /// </summary>
        public static string GetFrequencyString(int frequency)
        {
            return frequency.ToString();
        }

        /// <summary>
        /// Interval in seconds.
        /// </summary>
        public static string GetIntevalString(int interval)
        {
            return interval.ToString();
        }

        /// <summary>
        /// Interval (silent time) in seconds, one decimal.
        /// </summary>
        public static string GetIntevalString(float interval)
        {
            return interval.ToString("0.0");
        }
    }
}
