namespace WELVINIA.App.Model
{
    /// <summary>
    /// Kind of audio source the unit reports in its execution status.
    /// </summary>
    public static class AudioKindEnum
    {
        /// <summary>
        /// SD message
        /// </summary>
        public const byte SDM = 0x01;
        /// <summary>
        /// Playlist
        /// </summary>
        public const byte PRG = 0x02;
    }
}
