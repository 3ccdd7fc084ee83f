/*
 * A serializable exception derived from ApplicationException that adds no members of its own and
 * only passes a message, an inner exception or serialized data to the base.
 */
using System;

namespace Dalronia.Publisher.Errors {

    [System.Serializable]
    class PublishException2 : System.ApplicationException {
        public PublishException2() { }
        public PublishException2(string message) : base(message) { }
        public PublishException2(string message, System.Exception innerException) : base(message, innerException) { }
        /// <summary>
        /// Deserialization uses this constructor to rebuild an instance from the SerializationInfo.
        /// </summary>
        protected PublishException2(
          System.Runtime.Serialization.SerializationInfo info,
          System.Runtime.Serialization.StreamingContext context)
            : base(info, context) { }
    }
}
