/*
 * Defines an SVG style attribute that accepts a number or one of the keywords inherit (0) and auto
 * (1). The number is tried first, and text matching neither is reported as invalid. The
 * constructor sets no initial value itself.
 */
using System.Xml;
using Dalronia.Collections;

namespace Dalronia.Xml.Layout.SvgAttributes
{
	using StyleKey = Dalronia.Xml.AttributeFactory;
	using ParseSettings = Dalronia.Xml.XmlTree;
	using ElementNode = Dalronia.Xml.IXmlNode;
	using Dalronia.Xml.Svg;

	class AutoInheritAttribute : StyleAttributeBase
	{
		public const int Inherit = 0;
		public const int Auto = 1;

		readonly StringKeyDictionary<IAttribute> values = StyleKey.CreateAttributeMap(0, "inherit", 1, "auto");

		internal AutoInheritAttribute(Tag tag, Tag owner)
			: base(tag, owner)
		{
		}

		public override void Parse(ParseContext text, ElementNode context, IXmlLineInfo info, ParseSettings source)
		{
			if (TryReadNumber(text, context))
				return;

			if (TryReadKeyword(text, context, values))
				return;

			ReportInvalidValue(text, context, info, source);
		}
	}
}
