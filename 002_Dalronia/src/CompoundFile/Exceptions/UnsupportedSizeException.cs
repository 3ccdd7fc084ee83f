/*
 * Serializable exception whose message says the size of the given item is unsupported, so "sector"
 * yields "The size of sector is not supported."
 */
using System;

namespace CompoundFile.Exceptions
{
    [Serializable]
    class UnsupportedSizeException : Exception
    {
        public UnsupportedSizeException(string value) : base("The size of " + value + " is not supported.")
        {
        }
        protected UnsupportedSizeException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context)
        {
        }
    }
}
