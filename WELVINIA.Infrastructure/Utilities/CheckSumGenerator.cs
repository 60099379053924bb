using System.Collections.Generic;
using System.IO;

namespace WELVINIA.Infrastructure.Utilities
{
    /// <summary>
    /// Checksum of the setting data exchanged with the unit: the 16-bit one's-complement
    /// sum of the little-endian 16-bit words of a frame, inverted.
    /// A setting is stored as [content][pad byte if the content is odd][checksum 2][device ID 2];
    /// the checksum is computed over the frame [content][pad][device ID], so the whole stored
    /// block sums to 0xFFFF.
    /// </summary>
    public class CheckSumGenerator
    {
        /// <summary>
        /// The frame the checksum is computed over: the content, a 0 pad byte when the content
        /// has an odd length, then the device ID (2 bytes, little-endian).
        /// </summary>
        public static byte[] CreateData4DRMChecksum(byte[] content, short deviceId)
        {
            List<byte> frame = new List<byte>(content);
            if (frame.Count % 2 != 0)
            {
                frame.Add(0);
            }
            frame.Add((byte)deviceId);
            frame.Add((byte)(deviceId >> 8));
            return frame.ToArray();
        }

        /// <summary>
        /// The 2-byte checksum (little-endian) of a frame.
        /// </summary>
        public static byte[] CalculateCheckSum(byte[] frame)
        {
            ushort checksum = (ushort)~AddWords(0, frame, frame.Length);
            return new byte[] { (byte)checksum, (byte)(checksum >> 8) };
        }

        /// <summary>
        /// An odd-length stored block ([content][checksum 2][device ID 2] without the pad byte)
        /// with the 0 pad byte put back after the content.
        /// </summary>
        public static byte[] NormalizeDataWithChecksum(byte[] data, int contentLength)
        {
            byte[] result = new byte[data.Length + 1];
            System.Array.Copy(data, 0, result, 0, contentLength);
            System.Array.Copy(data, contentLength, result, contentLength + 1, data.Length - contentLength);
            return result;
        }

        /// <summary>
        /// True when a stored block [content][pad][checksum 2][device ID 2] sums to 0xFFFF.
        /// </summary>
        public static bool CheckCheckSum(byte[] data)
        {
            return AddWords(0, data, data.Length) == 0xFFFF;
        }

        /// <summary>
        /// Checksum of a downloaded audio source: the prefix (source kind and ID) followed by
        /// the content of the file.
        /// </summary>
        public byte[] CalculateCheckSum(string filePath, byte[] prefix)
        {
            List<byte> data = new List<byte>(prefix);
            data.AddRange(File.ReadAllBytes(filePath));
            return CalculateCheckSum(data.ToArray());
        }

        /// <summary>
        /// One's-complement sum of the 16-bit little-endian words of data[0..length)
        /// (a last odd byte counts as a word with a 0 high byte).
        /// </summary>
        private static ushort AddWords(uint sum, byte[] data, int length)
        {
            for (int i = 0; i < length; i += 2)
            {
                uint word = data[i];
                if (i + 1 < length)
                {
                    word |= (uint)data[i + 1] << 8;
                }
                sum += word;
                sum = (sum & 0xFFFF) + (sum >> 16);
            }
            return (ushort)sum;
        }
    }
}
