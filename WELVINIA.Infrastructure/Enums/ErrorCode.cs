namespace WELVINIA.Infrastructure.Enums
{
    /// <summary>
    /// Result codes of the validators. Every spelling of success is the same value, 0.
    /// </summary>
    public enum ErrorCode
    {
        Success = 0,
        None = Success,
        NoError = Success,
        none = Success,
        OK = Success,
        SUCCESS = Success,

        // string checks
        InvalidStringLength,
        ErrInvalidStringLength,
        INVALID_STRING_LENGTH,
        InvalidNameCharLength,
        InvalidCharacter,
        Required_UserName,
        Required_Password,

        // address and port checks
        IPAddressInvalid,
        IncorrectFormatIP,
        IP_InvalidPortFormat,
        TCPPort,
        NTPServerAddressIsIncorrect,
        InvalidNo,

        // time checks
        InvalidRangeTime,
        END_LONGER_START,

        // program steps
        AL000,
        AL201,
        AL202,
        AL203,
        AL206,
        PA_EXCEPTION_111,

        // schedule
        PLEASE_SELECT_PROGRAM,
        PLEASE_SELECT_DAY_OF_WEEK,

        // files and folders
        InvalidSelectedDirectory,
        DirectoryNotFoundCode_9,
        SD_CardHasBeenRemovedCode_110,
        ReadLogFileError
    }
}
