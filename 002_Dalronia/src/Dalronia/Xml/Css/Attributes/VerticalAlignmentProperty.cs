/*
 * Parses vertical alignment as a ReadFunction value or, failing that, as top, center or bottom
 * with codes 1 to 3, mirroring HorizontalAlignmentProperty.
 */
using System.Xml;

using Dalronia.Xml.Attributes;
using Dalronia.Xml.Collections;

namespace Dalronia.Xml.Css.Attributes
{
	using DefaultValue2 = Dalronia.Xml.Attributes.IntegerAttribute;
	using NumberAttribute = Dalronia.Xml.Attributes.NumberAttribute;
	using ParseInput = Dalronia.Xml.ParseContext;
	using ValueAttribute = Dalronia.Xml.IAttribute;
	using AttributeKind = Dalronia.Xml.Attributes.AttributeKind;
	internal class VerticalAlignmentProperty : AttributeValueParser
	{
		public const int Top = 1;
		public const int Center = 2;
		public const int Bottom = 3;

		/// <summary>
		/// Codes line up with HorizontalAlignmentProperty, where 2 is center as well.
		/// </summary>
		private readonly NamedAttributeTable keywords = new NamedAttributeTable();

		public VerticalAlignmentProperty(Tag ownerTag, Tag valueTag)
				: base(ownerTag, valueTag, false, AttributeFlags.Alignment)
		{
			keywords.Add("top", Top);
			keywords.Add("center", Center);
			keywords.Add("bottom", Bottom);

			// The default is the plain number 0, not a keyword attribute.
			DefaultValue2 = new NumberAttribute(0.0d, AttributeKind.Number);
		}

		protected internal override bool Read(ParseInput input, ref int position, ref int tokenStart, bool strict, IXmlNode node, out ValueAttribute value)
		{
			// Function first: input that ReadFunction accepts never reaches the keyword table.
			return ReadFunction(input, ref position, ref tokenStart, strict, out value)
					|| ReadFromTable(input, ref position, ref tokenStart, strict, out value, keywords);
		}
	}
}
