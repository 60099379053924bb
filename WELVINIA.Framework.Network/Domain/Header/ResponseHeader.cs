namespace WELVINIA.Framework.Network.Domain.Header
{
    /// <summary>
    /// Header of Response message
    /// </summary>
    public class ResponseHeader : WELVINIAHeaderBaseClass
    {
        /// <summary>
        /// Execution result, 0:success
        /// </summary>
        public byte ReturnCode
        {
            // Offset 40 of the header; UnitNetworkIFExecptionFactory maps nonzero values to
            // exceptions.
            get { return this.returnCode; }
            set { this.returnCode = value; }
        }
    }
}
