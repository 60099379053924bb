namespace WELVINIA.App.Model
{
    /// <summary>
    /// Kind of an audio source, as the unit numbers it.
    /// </summary>
    public enum AudioSourceType : byte
    {
        /// <summary>
        /// Values start at 0x01, so default(AudioSourceType), which is 0, names no member.
        /// </summary>
        MessageAudioSource = 0x01,
        ListAudioSource = 0x02,
        OriginalAudioSource = 0x03,
        SimpleSDAudioSource = 0x04
    }
}
