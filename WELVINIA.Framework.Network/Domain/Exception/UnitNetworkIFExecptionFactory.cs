/*
 * Turns the return code byte of a response header into an exception object. The code is 0 for
 * success, 1 to 13 for the listed errors, and anything else for an unknown error. The method
 * returns the exception rather than throwing it, so the caller decides whether and where to throw.
 * A new object is created on each call, and it has no stack trace until it is thrown.
 */
namespace WELVINIA.Framework.Network.Domain.Exception
{
    /// <summary>
    /// Makes the exception of a return code of the unit
    /// </summary>
    public static class UnitNetworkIFExecptionFactory
    {
        /// <summary>
        /// Return codes of the unit
        /// </summary>
        public const byte DATA_SIZE_ERROR = 1;
        /// <summary>
        /// The codes run from 1 to 13 with no gaps. Each value must stay distinct, because two
        /// constants with the same value would be duplicate case labels, which the switch cannot
        /// compile.
        /// </summary>
        public const byte DATA_ERROR = 2;
        public const byte ILLEGAL_COMMAND = 3;
        public const byte NON_AUTHENTICATED = 4;
        public const byte CLIENT_CONFIRM_CODE_MISMATCHING = 5;
        public const byte TYPE_OF_UNIT_ERROR = 6;
        public const byte HASH_VALUE_MISMATCHING = 7;
        public const byte NO_SD_CARD = 8;
        public const byte NO_AUDIO_SOURCE_IN_SD_CARD = 9;
        public const byte FLASH_ERROR = 10;
        public const byte CHECKSUM_ERROR = 11;
        public const byte TYPE_OF_UNIT_CHECK_ERROR = 12;
        /// <summary>
        /// Code 13 is the highest listed; from 14 up, the default case applies.
        /// </summary>
        public const byte DOWNLOAD_UPLOAD_DISABLE = 13;

        /// <summary>
        /// Get the exception of a return code
        /// </summary>
        /// <param name="code">return code, 0:success</param>
        /// <returns>null on success</returns>
        public static System.Exception GetExceptionOnError(byte code)
        {
            // The constants are const byte, so they serve directly as case labels, and changing a
            // value changes which code maps to which exception.
            switch (code)
            {
                // Success yields null, not an exception, so callers must test for null before
                // throwing.
                case 0:
                    return null;
                case DATA_SIZE_ERROR:
                    return new DataSizeErrorException("Data size error");
                case DATA_ERROR:
                    return new DataErrorException("Data error");
                case ILLEGAL_COMMAND:
                    return new IllegalCommandExeception("Illegal command");
                case NON_AUTHENTICATED:
                    return new NonAuthenticatedException("Not authenticated");
                case CLIENT_CONFIRM_CODE_MISMATCHING:
                    return new ClientConfirmCodeMismatchingException("Client confirmation code mismatch");
                case TYPE_OF_UNIT_ERROR:
                    return new TypeOfUnitErrorException("Type of unit error");
                case HASH_VALUE_MISMATCHING:
                    return new HashValueMismatchingException("Hash value mismatch");
                case NO_SD_CARD:
                    return new NoSDCardException("No SD card");
                case NO_AUDIO_SOURCE_IN_SD_CARD:
                    return new NoAudioSourceInSDCardException("No audio source in SD card");
                case FLASH_ERROR:
                    return new FlashErrorException("Flash error");
                case CHECKSUM_ERROR:
                    return new CheckSumErrorException("Checksum error");
                case TYPE_OF_UNIT_CHECK_ERROR:
                    return new TypeOfUnitCheckErrorException("Type of unit check error");
                case DOWNLOAD_UPLOAD_DISABLE:
                    return new DownloadUploadDisableException("Download/Upload disabled");
                // Any unlisted code falls here; for example, code 14 gives ConnetToUnitException
                // with the message "Error code 14".
                default:
                    return new ConnetToUnitException("Error code " + code);
            }
        }
    }
}
