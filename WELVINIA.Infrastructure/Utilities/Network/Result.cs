namespace WELVINIA.Infrastructure.Utilities.Network
{
    /// <summary>
    /// Result of a unit (network) operation. Every spelling of success is the same value, 0.
    /// </summary>
    public enum Result
    {
        OK = 0,
        Ok = OK,
        SUCCESS = OK,
        Success = OK,
        Successful = OK,
        DONE = OK,

        Fail,
        NG,
        ERROR,
        NetworkError,
        WRONGPASSWORD,
        EPERMIT,
        ECLOSE,
        ERROR_NO_FILE,
        SourceNotExist,
        COMPLETE,
        Yes,
        No
    }
}
