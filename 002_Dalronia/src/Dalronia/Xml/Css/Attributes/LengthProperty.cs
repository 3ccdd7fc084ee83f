/*
 * Parses a length property only through ReadFunction, with AttributeFlags.Length passed to the
 * base and no keyword table.
 */
using System.Xml;

using Dalronia.Collections;

namespace Dalronia.Xml.Css.Attributes
{
	using ParseInput = Dalronia.Xml.ParseContext;
	using ValueAttribute = Dalronia.Xml.IAttribute;
	internal class LengthProperty : AttributeValueParser
	{
		public LengthProperty(Tag ownerTag, Tag valueTag)
				: base(ownerTag, valueTag, false, AttributeFlags.Length)
		{
		}

		/// <summary>
		/// Whatever ReadFunction rejects fails here, as there is no second reader.
		/// </summary>
		protected internal override bool Read(ParseInput input, ref int position, ref int tokenStart, bool strict, IXmlNode node, out ValueAttribute value)
		{
			return ReadFunction(input, ref position, ref tokenStart, strict, out value);
		}
	}
}
