using System.Text;
using WELVINIA.Infrastructure.Enums;

namespace WELVINIA.Infrastructure.Validation
{
    /// <summary>
    /// Checks of names, user IDs, passwords and file names.
    /// </summary>
    public static class StringValidation
    {
        private static readonly Encoding TextEncoding = Encoding.GetEncoding("shift_jis");

        /// <summary>
        /// The string has at most max characters.
        /// </summary>
        public static ValidationResult ValidateStringLength(string value, int max)
        {
            return ValidateStringLength(value, max, 0);
        }

        /// <summary>
        /// The string has from min to max characters.
        /// </summary>
        public static ValidationResult ValidateStringLength(string value, int max, int min)
        {
            int length = value == null ? 0 : value.Length;
            if (length < min || length > max)
            {
                return new ValidationResult { Code = ErrorCode.InvalidStringLength };
            }
            return new ValidationResult { Code = ErrorCode.Success };
        }

        /// <summary>
        /// The string takes at most maxBytes bytes in the encoding.
        /// </summary>
        public static ValidationResult ValidateStringLengthInByte(string value, Encoding encoding, int maxBytes)
        {
            int length = value == null ? 0 : encoding.GetByteCount(value);
            if (length > maxBytes)
            {
                return new ValidationResult { Code = ErrorCode.InvalidStringLength };
            }
            return new ValidationResult { Code = ErrorCode.Success };
        }

        /// <summary>
        /// A name the unit can store: every character has a Shift_JIS code, and none is a
        /// control character or a comma (the names go into the CSV files).
        /// </summary>
        public static ValidationResult ValidateStringCharacters(string value)
        {
            if (!string.IsNullOrEmpty(value))
            {
                foreach (char c in value)
                {
                    if (char.IsControl(c) || c == ',')
                    {
                        return new ValidationResult { Code = ErrorCode.InvalidCharacter };
                    }
                }
                if (TextEncoding.GetString(TextEncoding.GetBytes(value)) != value)
                {
                    return new ValidationResult { Code = ErrorCode.InvalidCharacter };
                }
            }
            return new ValidationResult { Code = ErrorCode.Success };
        }

        /// <summary>
        /// A file name: no character that a file name cannot hold.
        /// </summary>
        public static ValidationResult ValidateFileName(string fileName)
        {
            if (string.IsNullOrEmpty(fileName) || fileName.IndexOfAny(System.IO.Path.GetInvalidFileNameChars()) >= 0
                || fileName.IndexOfAny(new[] { '\\', '/', ':', '*', '?', '"', '<', '>', '|' }) >= 0)
            {
                return new ValidationResult { Code = ErrorCode.InvalidCharacter };
            }
            return new ValidationResult { Code = ErrorCode.Success };
        }

        /// <summary>
        /// A user ID: ASCII letters and digits only.
        /// </summary>
        public static ValidationResult ValidateUserNameCharacters(string userName)
        {
            foreach (char c in userName)
            {
                if (!((c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z') || (c >= '0' && c <= '9')))
                {
                    return new ValidationResult { Code = ErrorCode.InvalidCharacter };
                }
            }
            return new ValidationResult { Code = ErrorCode.Success };
        }

        /// <summary>
        /// A password: printable ASCII characters other than the space.
        /// </summary>
        public static ValidationResult ValidatePasswordCharacters(string password)
        {
            foreach (char c in password ?? "")
            {
                if (c < '!' || c > '~')
                {
                    return new ValidationResult { Code = ErrorCode.InvalidCharacter };
                }
            }
            return new ValidationResult { Code = ErrorCode.Success };
        }

        /// <summary>
        /// True when the name can be the file name of a WAV file.
        /// </summary>
        public static bool ValidationNameFileWAV(string fileName)
        {
            return !string.IsNullOrWhiteSpace(fileName) && ValidateFileName(fileName).Code == ErrorCode.Success;
        }
    }
}
