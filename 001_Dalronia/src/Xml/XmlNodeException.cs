/*
 * Internal serializable exception with no state of its own; each constructor forwards its message
 * or inner exception to Exception.
 */
using System;

namespace Dalronia.Xml
{
	[Serializable]
	internal class XmlNodeException : Exception
	{
		public XmlNodeException(): base()
		{
		}
	
		public XmlNodeException(string message) : base(message)
		{
		}
	
		public XmlNodeException(string message, Exception inner) : base (message, inner)
		{
		}
	}
}
