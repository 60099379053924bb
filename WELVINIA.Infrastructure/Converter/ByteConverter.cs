using System.Collections.Generic;
using System.Text;

namespace WELVINIA.Infrastructure.Converter
{
    /// <summary>
    /// Conversions between values and the bytes of the unit's protocol.
    /// Numbers are little-endian; text is Shift_JIS, NUL-padded to a fixed length.
    /// </summary>
    public static class ByteConverter
    {
        private static readonly Encoding TextEncoding = Encoding.GetEncoding("shift_jis");

        /// <summary>
        /// Text to a byte array of the given length: padded with NUL, or cut to the length.
        /// </summary>
        public static byte[] ConvertStringToByteArray(string value, int length)
        {
            byte[] result = new byte[length];
            byte[] text = TextEncoding.GetBytes(value);
            System.Array.Copy(text, result, System.Math.Min(text.Length, length));
            return result;
        }

        /// <summary>
        /// Text of a byte array, up to the first NUL.
        /// </summary>
        public static string ConvertByteArrayToString(byte[] data)
        {
            int length = System.Array.IndexOf(data, (byte)0);
            if (length < 0)
            {
                length = data.Length;
            }
            return TextEncoding.GetString(data, 0, length);
        }

        public static short ConvertByteArrayToInt16(byte[] data)
        {
            return (short)(data[0] | (data[1] << 8));
        }

        public static ushort ConvertByteArrayToUInt16(byte[] data)
        {
            return (ushort)(data[0] | (data[1] << 8));
        }

        public static int ConvertByteArrayToInt32(byte[] data)
        {
            return data[0] | (data[1] << 8) | (data[2] << 16) | (data[3] << 24);
        }

        public static long ConvertByteArrayToInt64(byte[] data)
        {
            long result = 0;
            for (int i = 7; i >= 0; i--)
            {
                result = (result << 8) | data[i];
            }
            return result;
        }

        public static byte[] ConvertInt16ToByteArray(short value)
        {
            return new byte[] { (byte)value, (byte)(value >> 8) };
        }

        public static byte[] ConvertUInt16ToByteArray(ushort value)
        {
            return new byte[] { (byte)value, (byte)(value >> 8) };
        }

        public static byte[] ConvertInt32ToByteArray(int value)
        {
            return new byte[] { (byte)value, (byte)(value >> 8), (byte)(value >> 16), (byte)(value >> 24) };
        }

        /// <summary>
        /// A string of hexadecimal digits to bytes, two characters per byte ("0A1F" gives 0x0A, 0x1F).
        /// </summary>
        public static byte[] ConvertNumberStringToByte(string numberString)
        {
            List<byte> result = new List<byte>();
            for (int i = 0; i < numberString.Length; i += 2)
            {
                int count = System.Math.Min(2, numberString.Length - i);
                result.Add(System.Convert.ToByte(numberString.Substring(i, count), 16));
            }
            return result.ToArray();
        }
    }
}
