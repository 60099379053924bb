namespace WELVINIA.Framework.Domain
{
    /// <summary>
    /// Models of the DMR unit (value = unit type ID sent to the unit).
    /// </summary>
    public enum ModelDevice : byte
    {
        /// <summary>
        /// Do not renumber these: the device constructors cast them to the byte ID.
        /// </summary>
        PT340 = 0,
        PT330 = 1,
        DP320 = 2
    }
}
