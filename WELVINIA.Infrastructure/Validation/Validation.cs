using WELVINIA.Infrastructure.Enums;

namespace WELVINIA.Infrastructure.Validation
{
    /// <summary>
    /// General checks.
    /// </summary>
    public static class Validation
    {
        /// <summary>
        /// True when the text is an IPv4 address in dotted form.
        /// </summary>
        public static bool CheckIPValid(string ipAddress)
        {
            return IPValidation.Checkformat(ipAddress).Code == ErrorCode.Success;
        }

        /// <summary>
        /// The end date is not before the start date.
        /// </summary>
        public static ValidationResult IsValidRangeTime(System.DateTime start, System.DateTime end)
        {
            if (end.Date < start.Date)
            {
                return new ValidationResult { Code = ErrorCode.InvalidRangeTime };
            }
            return new ValidationResult { Code = ErrorCode.Success };
        }
    }
}
