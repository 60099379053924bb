namespace WELVINIA.Infrastructure.Utilities
{
    /// <summary>
    /// An object that packs itself into the bytes of the unit's protocol and back.
    /// </summary>
    public interface IBinaryPackable
    {
        byte[] Pack();

        void UnPack(byte[] byteOfPack, int dataSize);
    }
}
