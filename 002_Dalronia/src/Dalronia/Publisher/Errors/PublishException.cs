/*
 * Defines a base publishing exception derived from ApplicationException and two subclasses that
 * add nothing but their own type, so callers can catch either subclass alone or both through the
 * base; every constructor just forwards to the matching base one.
 */
using System;
using System.Runtime.Serialization;

namespace Dalronia.Publisher.Errors
{
    [Serializable]
    internal class PublishException : ApplicationException
    {
        public PublishException() { }
        public PublishException(string message) : base(message) { }
        public PublishException(string message, Exception innerException) : base(message, innerException) { }
        /// <summary>
        /// The runtime calls this when deserializing; the base class restores message and inner
        /// exception from info.
        /// </summary>
        protected PublishException(SerializationInfo info, StreamingContext context)
            : base(info, context) { }
    }

    /// <summary>
    /// Holds no extra data, so its type alone tells it apart from PublishErrorException in a catch.
    /// </summary>
    internal class PublishFailureException : PublishException
    {
        public PublishFailureException() { }
        public PublishFailureException(string message) : base(message) { }
        public PublishFailureException(string message, Exception innerException) : base(message, innerException) { }
        public PublishFailureException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    /// <summary>
    /// Shares PublishFailureException's shape; catching PublishException handles both.
    /// </summary>
    internal class PublishErrorException : PublishException
    {
        public PublishErrorException() { }
        public PublishErrorException(string message) : base(message) { }
        public PublishErrorException(string message, Exception innerException) : base(message, innerException) { }
        public PublishErrorException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
