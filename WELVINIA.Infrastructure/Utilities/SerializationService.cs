using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace WELVINIA.Infrastructure.Utilities
{
    /// <summary>
    /// Binary serialization (BinaryFormatter) of [Serializable] objects, for backups,
    /// deep copies and the holiday data inside the program setting file.
    /// </summary>
    public static class SerializationService
    {
        public static byte[] SerializeToByteArray(object obj)
        {
            using (MemoryStream stream = SerializeToStream(obj))
            {
                return stream.ToArray();
            }
        }

        /// <summary>
        /// The serialized object in a stream at position 0.
        /// </summary>
        public static MemoryStream SerializeToStream(object obj)
        {
            MemoryStream stream = new MemoryStream();
            new BinaryFormatter().Serialize(stream, obj);
            stream.Position = 0;
            return stream;
        }

        public static object DeserializeFromStream(Stream stream)
        {
            return new BinaryFormatter().Deserialize(stream);
        }

        public static T BinaryDeserializeObject<T>(byte[] data)
        {
            using (MemoryStream stream = new MemoryStream(data))
            {
                return (T)DeserializeFromStream(stream);
            }
        }
    }
}
