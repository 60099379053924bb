using WELVINIA.Infrastructure.Enums;

namespace WELVINIA.Infrastructure.Validation
{
    /// <summary>
    /// Result of a check: its code and the message that goes with it.
    /// </summary>
    public class ValidationResult
    {
        public ErrorCode Code { get; set; }

        /// <summary>
        /// Message text of the code.
        /// </summary>
        public string ResultString
        {
            get { return ErrorStringFactory.GetErrorString(Code); }
        }
    }
}
