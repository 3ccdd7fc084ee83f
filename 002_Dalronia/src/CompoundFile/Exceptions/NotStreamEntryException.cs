/*
 * Serializable exception with a fixed message stating that a directory entry is not of type
 * STGTY_STREAM; it takes no arguments, so the entry is not identified.
 */
using System;

namespace CompoundFile.Exceptions
{
    [Serializable]
    class NotStreamEntryException : Exception
    {
        public NotStreamEntryException() : base("The directory entry is not of type STGTY_STREAM.")
        {
        }

        protected NotStreamEntryException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context)
        {
        }
    }
}
