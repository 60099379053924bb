namespace WELVINIA.App.Model
{
    /// <summary>
    /// What the remote control screen reloads from the unit.
    /// </summary>
    public enum UpdateType
    {
        /// <summary>
        /// Status, volume, programs and audio sources.
        /// </summary>
        AllData,
        /// <summary>
        /// Status and volume only.
        /// </summary>
        StatusOnly
    }
}
