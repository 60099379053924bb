namespace WELVINIA.Framework.Network.Domain.Constant
{
    /// <summary>
    /// Settings of network commands
    /// </summary>
    public static class CommandSetting
    {
        /// <summary>
        /// Length of the header of a network log: command(25) + request class(1) + return code(1)
        /// </summary>
        public const int LOG_HEADER_LENGTH = 27;
    }
}
