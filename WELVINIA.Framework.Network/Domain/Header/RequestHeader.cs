namespace WELVINIA.Framework.Network.Domain.Header
{
    /// <summary>
    /// Header of Request message
    /// </summary>
    public class RequestHeader : WELVINIAHeaderBaseClass
    {
        /// <summary>
        /// 0:upload 1:download 2:other
        /// </summary>
        public byte RequestClass
        {
            // Written at header offset 36. The values match CommandAction: Upload 0, Download 1,
            // None 2. TypeOfUnit goes to offset 37.
            get { return this.requestClass; }
            set { this.requestClass = value; }
        }

        /// <summary>
        /// Device ID of the target unit
        /// </summary>
        public byte TypeOfUnit
        {
            get { return this.typeOfUnit; }
            set { this.typeOfUnit = value; }
        }
    }
}
