namespace WELVINIA.Framework.Network.Domain.Constant
{
    /// <summary>
    /// Command strings of a request and its response
    /// </summary>
    public class CommandPair
    {
        public string RequestCommandString { get; private set; }

        public string ResponseCommandString { get; private set; }

        /// <summary>
        /// Both strings come from one name, e.g. "WELVINIA_EQU_DNS" gives "WELVINIA_EQU_DNS_REQ"
        /// and "WELVINIA_EQU_DNS_RES".
        /// </summary>
        public CommandPair(string commandName)
        {
            this.RequestCommandString = commandName + "_REQ";
            this.ResponseCommandString = commandName + "_RES";
        }
    }
}
