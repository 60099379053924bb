using WELVINIA.Infrastructure.Utilities.Network;

namespace WELVINIA.Infrastructure.Utilities
{
    /// <summary>
    /// A model that reads its setting from the unit and writes it to the unit.
    /// </summary>
    public interface IDMRNetwork
    {
        Result DownloadSetting(string Path = "");

        Result UploadSetting(string Path = "");
    }
}
