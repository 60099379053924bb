using System.Security.Cryptography;
using System.Text;

namespace WELVINIA.Infrastructure.Utilities
{
    /// <summary>
    /// Fingerprint of packed or serialized data, to tell whether a setting has changed.
    /// </summary>
    public static class Security
    {
        /// <summary>
        /// SHA-256 of the data as a hexadecimal string.
        /// </summary>
        public static string GetHashString(byte[] data)
        {
            using (SHA256 sha256 = SHA256.Create())
            {
                StringBuilder builder = new StringBuilder();
                foreach (byte b in sha256.ComputeHash(data))
                {
                    builder.Append(b.ToString("X2"));
                }
                return builder.ToString();
            }
        }
    }
}
