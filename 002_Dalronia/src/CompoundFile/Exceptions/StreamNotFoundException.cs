/*
 * Serializable exception naming a stream that was not found; the name appears in single quotes, so
 * an empty name shows as ''.
 */
using System;

namespace CompoundFile.Exceptions
{
    [Serializable]
    class StreamNotFoundException : Exception
    {
        public StreamNotFoundException(String name) : base("Stream with name '" + name + "' not found.")
        {
        }

        protected StreamNotFoundException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context)
        {
        }
    }
}
