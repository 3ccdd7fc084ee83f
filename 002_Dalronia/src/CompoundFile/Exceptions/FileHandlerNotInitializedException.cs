/*
 * Serializable exception with a fixed message stating that the file handler is not correctly
 * initialized; the protected constructor supports standard deserialization.
 */
using System;

namespace CompoundFile.Exceptions
{
    [Serializable]
    class FileHandlerNotInitializedException : Exception
    {
        public FileHandlerNotInitializedException() : base("The file handler is not correctly initialized.")
        {
        }

        protected FileHandlerNotInitializedException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context)
        {
        }
    }
}
