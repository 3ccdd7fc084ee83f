/*
 * A serializable exception deriving from ApplicationException; each constructor only forwards its
 * arguments to the matching base constructor.
 */
using System;
using System.Runtime.Serialization;


namespace App.Exceptions
{
    [Serializable]
    internal class AppException : ApplicationException
    {
        /// <summary>
        /// Deserialization constructor, protected so subclasses can chain to it.
        /// </summary>
        protected AppException(SerializationInfo info, StreamingContext context)
          : base(info, context)
        {
        }


        public AppException()
        {
        }


        public AppException(string message)
          : base(message)
        {
        }


        public AppException(string message, Exception innerException)
          : base(message, innerException)
        {
        }
    }
}
