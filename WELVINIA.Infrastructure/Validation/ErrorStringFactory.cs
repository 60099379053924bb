/*
 * Turns an ErrorCode into the text shown to the user; ValidationResult.ResultString calls it each
 * time it is read, so a result's message always follows its current Code. Several codes that name
 * the same fault map to one resource string, and the texts come from the Resources class, so their
 * wording and language are set there, not here. Success maps to an empty string, and any code
 * without a case falls to a generic failure message.
 */
using WELVINIA.Framework.Resources.Properties;
using WELVINIA.Infrastructure.Enums;

namespace WELVINIA.Infrastructure.Validation
{
    /// <summary>
    /// Message text of each error code.
    /// </summary>
    public static class ErrorStringFactory
    {
        public static string GetErrorString(ErrorCode code)
        {
            switch (code)
            {
                // An empty string, not null, so a caller can show ResultString for a passed check
                // without a null test.
                case ErrorCode.Success:
                    return string.Empty;
                // These four codes fall through to one text, so a name that is too long reads the
                // same as any other string-length fault.
                case ErrorCode.InvalidStringLength:
                case ErrorCode.ErrInvalidStringLength:
                case ErrorCode.INVALID_STRING_LENGTH:
                case ErrorCode.InvalidNameCharLength:
                    return Resources.ErrorCodeInvalidStringLength;
                case ErrorCode.InvalidCharacter:
                    return Resources.ErrorCodeInvalidCharacter;
                case ErrorCode.Required_UserName:
                    return Resources.ErrorCodeRequiredUserName;
                case ErrorCode.Required_Password:
                    return Resources.ErrorCodeRequiredPassword;
                case ErrorCode.IPAddressInvalid:
                case ErrorCode.IncorrectFormatIP:
                    return Resources.ErrorCodeInvalidIPAddress;
                case ErrorCode.IP_InvalidPortFormat:
                case ErrorCode.TCPPort:
                    return Resources.ErrorCodeInvalidPort;
                case ErrorCode.NTPServerAddressIsIncorrect:
                    return Resources.ErrorCodeNTPServerAddressIsIncorrect;
                case ErrorCode.InvalidNo:
                    return Resources.ErrorCodeInvalidUnitAddressNo;
                // These share the text of InvalidRangeTime, the code Validation.IsValidRangeTime
                // returns when the end date is before the start date.
                case ErrorCode.InvalidRangeTime:
                case ErrorCode.END_LONGER_START:
                case ErrorCode.AL203:
                    return Resources.ErrorCodeInvalidRangeTime;
                case ErrorCode.AL000:
                    return Resources.ErrorCodeAL000;
                case ErrorCode.AL201:
                    return Resources.ErrorCodeAL201;
                case ErrorCode.AL202:
                    return Resources.ErrorCodeAL202;
                case ErrorCode.AL206:
                case ErrorCode.PA_EXCEPTION_111:
                    return Resources.ErrorCodeStepLimit;
                case ErrorCode.PLEASE_SELECT_PROGRAM:
                    return Resources.ErrorCodePleaseSelectProgram;
                case ErrorCode.PLEASE_SELECT_DAY_OF_WEEK:
                    return Resources.ErrorCodePleaseSelectDayOfWeek;
                case ErrorCode.InvalidSelectedDirectory:
                case ErrorCode.DirectoryNotFoundCode_9:
                    return Resources.ErrorCodeInvalidPath;
                case ErrorCode.SD_CardHasBeenRemovedCode_110:
                    return Resources.ErrorCodeSDCardRemoved;
                case ErrorCode.ReadLogFileError:
                    return Resources.ErrorCodeLoadFileError;
                // A code with no case gets this generic text instead of an exception, so an
                // ErrorCode member added without a case here still yields a message.
                default:
                    return Resources.OperationUnSuccess;
            }
        }
    }
}
