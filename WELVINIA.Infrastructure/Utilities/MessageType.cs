namespace WELVINIA.Infrastructure.Utilities
{
    /// <summary>
    /// Kind of a line of the program's log file.
    /// </summary>
    public enum MessageType
    {
        Information,
        ERROR
    }
}
