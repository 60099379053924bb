namespace WELVINIA.Infrastructure.Utilities
{
    /// <summary>
    /// A setting that writes itself as CSV text and reads itself back.
    /// </summary>
    public interface ICSVPackable
    {
        string PackCSV(byte deviceID);

        void UnPackCSV(string csvString);
    }
}
