/*
 * Defines one exception class per error the unit reports in the return code of a response header,
 * plus NotEnoughSDMemoryException. UnitNetworkIFExecptionFactory creates all of them except
 * NotEnoughSDMemoryException, which it has no case for. Each class derives straight from
 * System.Exception and only passes a message to it. Catching one kind therefore never catches
 * another, and code that wants every unit error has to catch System.Exception.
 */
namespace WELVINIA.Framework.Network.Domain.Exception
{
    /// <summary>
    /// Errors returned by the unit (return code of the response header)
    /// </summary>
    public class NonAuthenticatedException : System.Exception
    {
        public NonAuthenticatedException(string message) : base(message) { }
    }

    /// <summary>
    /// Created for return code 5.
    /// </summary>
    public class ClientConfirmCodeMismatchingException : System.Exception
    {
        public ClientConfirmCodeMismatchingException(string message) : base(message) { }
    }

    /// <summary>
    /// Created for return code 6.
    /// </summary>
    public class TypeOfUnitErrorException : System.Exception
    {
        public TypeOfUnitErrorException(string message) : base(message) { }
    }

    /// <summary>
    /// The factory's fallback for any return code it does not list, such as 14 or 255.
    /// </summary>
    public class ConnetToUnitException : System.Exception
    {
        public ConnetToUnitException(string message) : base(message) { }
    }

    /// <summary>
    /// Created for return code 7.
    /// </summary>
    public class HashValueMismatchingException : System.Exception
    {
        public HashValueMismatchingException(string message) : base(message) { }
    }

    /// <summary>
    /// Created for return code 1.
    /// </summary>
    public class DataSizeErrorException : System.Exception
    {
        public DataSizeErrorException(string message) : base(message) { }
    }

    /// <summary>
    /// Created for return code 2.
    /// </summary>
    public class DataErrorException : System.Exception
    {
        public DataErrorException(string message) : base(message) { }
    }

    /// <summary>
    /// Created for return code 3.
    /// </summary>
    public class IllegalCommandExeception : System.Exception
    {
        public IllegalCommandExeception(string message) : base(message) { }
    }

    /// <summary>
    /// Created for return code 8.
    /// </summary>
    public class NoSDCardException : System.Exception
    {
        public NoSDCardException(string message) : base(message) { }
    }

    public class NoAudioSourceInSDCardException : System.Exception
    {
        public NoAudioSourceInSDCardException(string message) : base(message) { }
    }

    /// <summary>
    /// Created for return code 10.
    /// </summary>
    public class FlashErrorException : System.Exception
    {
        public FlashErrorException(string message) : base(message) { }
    }

    public class CheckSumErrorException : System.Exception
    {
        public CheckSumErrorException(string message) : base(message) { }
    }

    /// <summary>
    /// Created for return code 12; return code 6 gives TypeOfUnitErrorException instead.
    /// </summary>
    public class TypeOfUnitCheckErrorException : System.Exception
    {
        public TypeOfUnitCheckErrorException(string message) : base(message) { }
    }

    /// <summary>
    /// Created for return code 13.
    /// </summary>
    public class DownloadUploadDisableException : System.Exception
    {
        public DownloadUploadDisableException(string message) : base(message) { }
    }

    /// <summary>
    /// Not enough free space on the SD card of the unit (checked by the client)
    /// </summary>
    public class NotEnoughSDMemoryException : System.Exception
    {
        public NotEnoughSDMemoryException(string message) : base(message) { }
    }
}
