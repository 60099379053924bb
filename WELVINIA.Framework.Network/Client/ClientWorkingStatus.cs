namespace WELVINIA.Framework.Network.Client
{
    /// <summary>
    /// The status of client.
    /// </summary>
    public enum ClientWorkingStatus
    {
        /// <summary>
        /// Idle is zero, so an unassigned status field starts as Idle.
        /// </summary>
        Idle,
        Working,
        ToBeStopped
    }
}
