/*
 * Parses a value only through ReadFunction under AttributeFlags.Length, the same path as
 * LengthProperty, with no keyword table.
 */
using System.Xml;

using Dalronia.Collections;

namespace Dalronia.Xml.Css.Attributes
{
	using ParseInput = Dalronia.Xml.ParseContext;
	using ValueAttribute = Dalronia.Xml.IAttribute;
	internal class PlainValueProperty : AttributeValueParser
	{
		public PlainValueProperty(Tag ownerTag, Tag valueTag)
				: base(ownerTag, valueTag, false, AttributeFlags.Length)
		{
		}

		/// <summary>
		/// A false result from ReadFunction is returned directly.
		/// </summary>
		protected internal override bool Read(ParseInput input, ref int position, ref int tokenStart, bool strict, IXmlNode node, out ValueAttribute value)
		{
			return ReadFunction(input, ref position, ref tokenStart, strict, out value);
		}
	}
}
