namespace WELVINIA.App.Model
{
    /// <summary>
    /// Unit type ID (Device.ID) under its older model names.
    /// </summary>
    public enum DeviceType : byte
    {
        /// <summary>
        /// Numbering starts at 0, so default(DeviceType) is DP220.
        /// </summary>
        DP220 = 0,
        RS350 = 1,
        DP320 = 2
    }
}
