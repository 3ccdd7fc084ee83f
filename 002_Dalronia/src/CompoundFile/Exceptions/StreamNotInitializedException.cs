/*
 * Serializable exception with a fixed message stating that the current stream is not initialized;
 * the protected constructor restores it from serialization data.
 */
using System;

namespace CompoundFile.Exceptions
{
    [Serializable]
    class StreamNotInitializedException : Exception
    {
        public StreamNotInitializedException() : base("The current stream is not initialized.")
        {
        }

        protected StreamNotInitializedException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context)
        {
        }
    }
}
