namespace WELVINIA.Infrastructure.Utilities
{
    /// <summary>
    /// Text of an audio duration.
    /// </summary>
    public static class DurationToString
    {
        /// <summary>
        /// Duration in milliseconds as hh:mm:ss.f.
        /// </summary>
        public static string Convert(int duration)
        {
            return System.TimeSpan.FromMilliseconds(duration).ToString(@"hh\:mm\:ss\.f");
        }
    }
}
