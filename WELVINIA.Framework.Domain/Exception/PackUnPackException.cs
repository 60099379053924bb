/*
 * Defines an abstract base exception for pack and unpack failures and three message-only
 * subclasses for unit type, checksum and data errors, so callers can catch all of them through the
 * base type.
 */
using System;

namespace WELVINIA.Framework.Domain.Exception
{
    public abstract class PackUnPackException : System.Exception
    {
        public PackUnPackException(string message) : base(message) { }

    }

    public class InvalidUnitTypeException : PackUnPackException
    {
        public InvalidUnitTypeException(string message) : base(message) { }
    }

    public class InvalidChecksumException : PackUnPackException 
    { 
        public InvalidChecksumException(string message) : base(message) { }
    }

    public class InvalidDataException : PackUnPackException
    { 
        public InvalidDataException(string message) : base(message) { }
    }
}
