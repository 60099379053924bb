using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;

namespace WELVINIA.Infrastructure.Utilities
{
    /// <summary>
    /// Hash the unit checks at login (HASHCOMP).
    /// </summary>
    public static class HashGenerator
    {
        /// <summary>
        /// SHA-256 of the seed (4 bytes, little-endian), then the user name and the password
        /// (Shift_JIS bytes).
        /// </summary>
        public static byte[] CalculateHashForIntSeed(int seed, string userName, string password)
        {
            Encoding encoding = Encoding.GetEncoding("shift_jis");
            List<byte> data = new List<byte>();
            data.Add((byte)seed);
            data.Add((byte)(seed >> 8));
            data.Add((byte)(seed >> 16));
            data.Add((byte)(seed >> 24));
            data.AddRange(encoding.GetBytes(userName));
            data.AddRange(encoding.GetBytes(password));
            using (SHA256 sha256 = SHA256.Create())
            {
                return sha256.ComputeHash(data.ToArray());
            }
        }
    }
}
