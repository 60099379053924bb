namespace WELVINIA.Infrastructure.Utilities
{
    /// <summary>
    /// A model that saves to and loads from a file (or the configuration when no path is given).
    /// </summary>
    public interface IDMRFile
    {
        void Save(string fullPath = null);

        void Load(string fullPath = null);
    }
}
