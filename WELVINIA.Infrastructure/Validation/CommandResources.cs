namespace WELVINIA.Infrastructure.Validation
{
    /// <summary>
    /// Messages of the exceptions thrown by the setting packers.
    /// </summary>
    public static class CommandResources
    {
        public const string WELVINIA_VALUE_ERROR = "The setting value is out of range.";
    }
}
