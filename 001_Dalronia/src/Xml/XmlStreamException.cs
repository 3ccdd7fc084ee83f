/*
 * Internal serializable exception with the three usual constructors and no fields or behaviour
 * beyond Exception.
 */
using System;

namespace Dalronia.Xml
{
	[Serializable]
	internal class XmlStreamException : Exception
	{
		public XmlStreamException(): base()
		{
		}
	
		public XmlStreamException(string message) : base(message)
		{
		}
	
		public XmlStreamException(string message, Exception inner) : base (message, inner)
		{
		}
	}
}
