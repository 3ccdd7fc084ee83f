/*
 * Internal serializable exception that adds nothing to Exception and forwards every constructor
 * argument unchanged.
 */
using System;
using System.Runtime.Serialization;

namespace Dalronia.XML {

    [Serializable]
    internal class XmlParseException : Exception {
        
        public XmlParseException() : base() {
        }
    	
        public XmlParseException(string message) : base(message) {
        }
    	
        public XmlParseException(string message, Exception inner) : base(message, inner) {
        }
    	
        /// <summary>
        /// Deserialization constructor; it lets the base Exception restore its message and inner
        /// exception from the serialized data.
        /// </summary>
        protected XmlParseException(SerializationInfo info, StreamingContext context) : base(info, context) {
        }
    }
}
