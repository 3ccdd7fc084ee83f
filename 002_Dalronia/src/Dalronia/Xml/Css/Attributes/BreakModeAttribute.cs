/*
 * Defines a keyword-only value-list property that accepts continuous (3), bounding-box (1) or
 * each-box (2), with the continuous entry kept as its fallback.
 */
using Dalronia.Xml.Collections;

namespace Dalronia.Xml.Css.Attributes
{
	using ElementNode = Dalronia.Xml.IXmlNode;
	using ValueAttribute = Dalronia.Xml.IAttribute;
	internal class BreakModeAttribute: ValueListProperty
	{
		private readonly KeywordValueCollection keywords = new KeywordValueCollection();

		internal BreakModeAttribute(Tag ownerTag, Tag attributeTag): base(ownerTag, attributeTag, false, KeywordMode.Keywords)
		{
			// fallback holds the entry that Add returns for "continuous"; the other two are added
			// without keeping a reference.
			fallback = keywords.Add("continuous", 3);
			keywords.Add("bounding-box", 1);
			keywords.Add("each-box", 2);
		}

		protected internal override bool Read(ParseContext context, ref int position, ref int end, bool strict, ElementNode node, out ValueAttribute value)
		{
			return ReadKeyword(context, ref position, ref end, strict, out value, keywords);
		}
	}
}
