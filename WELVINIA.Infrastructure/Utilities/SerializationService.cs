using System;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

namespace WELVINIA.Infrastructure.Utilities
{
    /// <summary>
    /// Binary serialization (BinaryFormatter) of [Serializable] objects, for backups,
    /// deep copies and the holiday data inside the program setting file.
    /// Reading builds only the settings' own types (see SettingTypesBinder).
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
            return new BinaryFormatter { Binder = new SettingTypesBinder() }.Deserialize(stream);
        }

        public static T BinaryDeserializeObject<T>(byte[] data)
        {
            using (MemoryStream stream = new MemoryStream(data))
            {
                return (T)DeserializeFromStream(stream);
            }
        }

        /// <summary>
        /// Lets a stream name only the settings' types (WELVINIA.Framework.Domain), the lists that hold them
        /// and primitives: a file from elsewhere naming any other type is refused before that type is built.
        /// </summary>
        private sealed class SettingTypesBinder : SerializationBinder
        {
            private static readonly string[] Lists =
            {
                "System.Collections.Generic.List`1",
                "System.Collections.ObjectModel.ObservableCollection`1",
                "System.Collections.ObjectModel.ObservableCollection`1+SimpleMonitor"
            };

            public override Type BindToType(string assemblyName, string typeName)
            {
                Type type = Type.GetType(typeName + ", " + assemblyName, false);
                if (type == null || !IsAllowed(type))
                {
                    throw new SerializationException("Type not allowed in a setting: " + typeName);
                }
                return type;
            }

            private static bool IsAllowed(Type type)
            {
                if (type.IsArray)
                {
                    return IsAllowed(type.GetElementType());
                }
                if (type.IsGenericType)
                {
                    return Lists.Contains(type.GetGenericTypeDefinition().FullName) && type.GetGenericArguments().All(IsAllowed);
                }
                return type.IsPrimitive || type == typeof(string) || type.Assembly.GetName().Name == "WELVINIA.Framework.Domain";
            }
        }
    }
}
