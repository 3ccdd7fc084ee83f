/*
 * Parses vertical or bottom-to-top, codes 1 and 2, and on success sets bit 0x40 in the node's
 * Depth as ReferenceAreaProperty does.
 */
using System.Xml;

using Dalronia.Collections;

namespace Dalronia.Xml.Css.Attributes
{
	using ParseInput = Dalronia.Xml.ParseContext;
	using PropertyName = Dalronia.Xml.AttributeFactory;
	using ValueAttribute = Dalronia.Xml.IAttribute;
	internal class TextOrientationProperty : CssAttributeParser
	{
		public const int Vertical = 1;
		public const int BottomToTop = 2;

		private readonly StringKeyDictionary<ValueAttribute> keywords =
			AttributeFactory.CreateAttributeMap(Vertical, "vertical", BottomToTop, "bottom-to-top");

		public TextOrientationProperty(Tag ownerTag, Tag valueTag)
				: base(ownerTag, valueTag)
		{
		}

		public override void Parse(ParseInput input, IXmlNode node, IXmlLineInfo lineInfo, XmlTree tree)
		{
			// Invalid text is reported and leaves Depth unchanged.
			if (TryReadKeyword(input, node, keywords)) ApplyFlags(node);
			else ReportInvalidValue(input, node, lineInfo, tree);
		}
		
		public override void ApplyFlags(IXmlNode node)
		{
			// Shares bit 0x40 with ReferenceAreaProperty, so the bit alone does not show which of
			// the two set it.
			node.Depth |= 0x40;
		}
	}
}
