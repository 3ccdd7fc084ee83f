/*
 * Defines two internal exception types, with InputRangeException deriving from InputException so
 * that a catch clause for InputException also receives InputRangeException. Both offer the
 * standard four exception constructors and pass every argument unchanged to their base class.
 */
using System;
using System.Runtime.Serialization;
using App.Exceptions;

namespace Archive.Zip.Notifications
{
    [Serializable]
    internal class InputException : AppException
    {
        /// <summary>
        /// Runtime serialization calls this to rebuild the exception from its stored data, and the
        /// [Serializable] attribute above goes with it.
        /// </summary>
        protected InputException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
        
        public InputException()
        {
        }

        public InputException(String message)
            : base(message)
        {
        }

        public InputException(String message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
    [Serializable]
    internal class InputRangeException : InputException
    {
        protected InputRangeException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
        
        public InputRangeException()
        {
        }

        public InputRangeException(String message)
            : base(message)
        {
        }

        public InputRangeException(String message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
