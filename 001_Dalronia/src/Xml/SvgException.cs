/*
 * Internal serializable exception whose three constructors pass their arguments unchanged to
 * Exception.
 */
using System;

namespace Dalronia.Xml
{
	[Serializable]
	internal class SvgException : Exception
	{
		public SvgException(): base()
		{
		}
	
		public SvgException(string message) : base(message)
		{
		}
	
		public SvgException(string message, Exception inner) : base (message, inner)
		{
		}
	}
}
