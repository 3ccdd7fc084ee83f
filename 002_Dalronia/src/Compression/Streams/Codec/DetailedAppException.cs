/*
 * A serializable subclass of AppException that adds no members; each constructor forwards to the
 * matching AppException constructor, so a handler catching AppException also catches it.
 */
using App.Exceptions;
using System;
using System.Runtime.Serialization;


namespace Compression.Streams.Codec
{
    [Serializable]
    internal class DetailedAppException : AppException
    {
        /// <summary>
        /// Chains to the protected AppException deserialization constructor.
        /// </summary>
        protected DetailedAppException(SerializationInfo info, StreamingContext context)
          : base(info, context)
        {
        }


        public DetailedAppException()
        {
        }


        public DetailedAppException(string message)
          : base(message)
        {
        }


        public DetailedAppException(string message, Exception innerException)
          : base(message, innerException)
        {
        }
    }
}
