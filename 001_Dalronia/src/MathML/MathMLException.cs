/*
 * Error type for MathML input problems. Every constructor passes the fixed category "MathML" to
 * the base Error, together with the message and either a source or a reader position.
 */
using System.Xml;

using Dalronia.Core;

namespace Dalronia.MathML
{
	internal class MathMLException : Error
	{
		public const string RootMissingMessage = "Can not find root <math../> element";

		/// <summary>
		/// The constructors are private, so instances come only from the nested Xml class or from
		/// CreateMissingRoot.
		/// </summary>
		private MathMLException(string message, object source) : 
			base(message, "MathML", source) 
		{
		}

		private MathMLException(string message, XmlReader reader, IXmlLineInfo lineInfo) :
			base(message, "MathML", reader, lineInfo)
		{
		}

		/// <summary>
		/// The cast to object selects the base constructor that takes a plain source object.
		/// </summary>
		private MathMLException(string message, Dalronia.Core.Source source) : 
			base(message, "MathML", (object)source)
		{
		}

		public static MathMLException CreateMissingRoot(Dalronia.Core.Source source) 
		{
			return new Xml(RootMissingMessage, source);
		}

		public class Xml : MathMLException
		{
			public Xml(string message, object source) : 
				base(message, source)
			{
			}

			public Xml(string message, XmlReader reader, IXmlLineInfo lineInfo) : 
				base(message, reader, lineInfo)
			{
			}

			public Xml(string message, Dalronia.Core.Source source) : base(message, source)
			{
			}
		}
	}
}
