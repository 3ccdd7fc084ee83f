/*
 * Defines one internal exception type derived from AppException, whose four standard constructors
 * each pass their arguments unchanged to the base class.
 */
using System;
using System.Runtime.Serialization;
using App.Exceptions;

namespace Faults.Simple
{
    [Serializable]
    internal class OperationException : AppException
    {
        /// <summary>
        /// Rebuilds the exception from stored data during deserialization.
        /// </summary>
        protected OperationException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
        
        public OperationException()
        {
        }

        public OperationException(String message)
            : base(message)
        {
        }

        public OperationException(String message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
