using System.IO;

namespace WELVINIA.Framework.Network.Domain
{
    /// <summary>
    /// Header of Request/Response message (64 bytes)
    /// </summary>
    /// <remarks>
    /// 0-31 command string, 32-35 size of data, 36 request class, 37 type of unit,
    /// 38-39 client confirmation code, 40 return code, 41-63 reserved (zero).
    /// </remarks>
    public abstract class WELVINIAHeaderBaseClass
    {
        /// <summary>
        /// Length of header
        /// </summary>
        public const int HEADER_LENGTH = 64;

        /// <summary>
        /// Both subclasses use these backing fields, so Pack and UnPack always handle all three,
        /// whichever subclass exposes them.
        /// </summary>
        protected byte requestClass;
        protected byte typeOfUnit;
        protected byte returnCode;

        /// <summary>
        /// Command string (32 bytes)
        /// </summary>
        public byte[] Command { get; set; }

        /// <summary>
        /// Size of data following the header
        /// </summary>
        public int SizeOfData { get; set; }

        /// <summary>
        /// Client confirmation code
        /// </summary>
        public short ClientConfirmationCode { get; set; }

        /// <summary>
        /// Make binary data of the header
        /// </summary>
        /// <returns>64 bytes</returns>
        public byte[] Pack()
        {
            using (MemoryStream ms = new MemoryStream(HEADER_LENGTH))
            {
                BinaryWriter writer = new BinaryWriter(ms);
                // The command is always 32 bytes: shorter values are zero-padded, longer ones cut,
                // and null gives 32 zero bytes.
                byte[] command = new byte[32];
                if (this.Command != null)
                {
                    System.Array.Copy(this.Command, command, System.Math.Min(this.Command.Length, 32));
                }
                writer.Write(command);
                // BinaryWriter is little-endian: Int32 size at 32-35, two bytes at 36 and 37,
                // Int16 code at 38-39, return code at 40.
                writer.Write(this.SizeOfData);
                writer.Write(this.requestClass);
                writer.Write(this.typeOfUnit);
                writer.Write(this.ClientConfirmationCode);
                writer.Write(this.returnCode);
                // 41 bytes are written so far; 23 zero bytes fill the header to 64.
                writer.Write(new byte[HEADER_LENGTH - 41]);
                return ms.ToArray();
            }
        }

        /// <summary>
        /// Make the header from binary data
        /// </summary>
        /// <param name="byteOfPack">binary data, header at the beginning</param>
        /// <param name="dataSize">not used</param>
        public void UnPack(byte[] byteOfPack, int dataSize)
        {
            // Only the first 64 bytes are read; a shorter array throws ArgumentException here. The
            // reserved bytes 41-63 are skipped.
            using (MemoryStream ms = new MemoryStream(byteOfPack, 0, HEADER_LENGTH))
            {
                BinaryReader reader = new BinaryReader(ms);
                this.Command = reader.ReadBytes(32);
                this.SizeOfData = reader.ReadInt32();
                this.requestClass = reader.ReadByte();
                this.typeOfUnit = reader.ReadByte();
                this.ClientConfirmationCode = reader.ReadInt16();
                this.returnCode = reader.ReadByte();
            }
        }
    }
}
