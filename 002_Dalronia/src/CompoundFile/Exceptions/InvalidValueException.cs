/*
 * Serializable exception whose message quotes the given argument as the thing with an invalid
 * value, so "size" gives "The value for 'size' is invalid."
 */
using System;

namespace CompoundFile.Exceptions
{
    [Serializable]
    class InvalidValueException : Exception
    {
        public InvalidValueException(string value) : base("The value for '" + value + "' is invalid.")
        {
        }

        protected InvalidValueException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context)
        {
        }
    }
}
