/*
 * Serializable exception reporting an invalid header value; the argument is the label of the
 * header field, quoted in the message, not the value itself.
 */
using System;

namespace CompoundFile.Exceptions
{
    [Serializable]
    class InvalidHeaderValueException : Exception
    {
        public InvalidHeaderValueException(string value) : base("The value for '" + value + "' in the header is invalid.")
        {
        }

        protected InvalidHeaderValueException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context)
        {
        }
    }
}
