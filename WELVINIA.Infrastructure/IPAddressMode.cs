namespace WELVINIA.Infrastructure
{
    /// <summary>
    /// How an IP address field is shown and checked.
    /// </summary>
    public enum IPAddressMode
    {
        Normal,
        Standard,
        Edit,
        Subnet,
        NotSubnetMask,
        Multicast,
        Multisend
    }
}
