/*
 * Reads one of the keywords char, margin, page or text from an attribute and maps it to 0 to 3. A
 * value outside that set is reported as invalid through ReportInvalidValue.
 */
using Dalronia.Collections;
using Dalronia.Xml;

#pragma warning disable 1591

namespace Dalronia.Formatting.Attributes
{
	using ParseContext = Dalronia.Xml.ParseContext;
	using EnumAttributeBase = Dalronia.Xml.Css.Attributes.CssAttributeParser;
	public class ContentKindAttribute : EnumAttributeBase
	{
		public const int Char = 0;
		public const int Margin = 1;
		public const int Page = 2;
		public const int Text = 3;

		private readonly Dalronia.Collections.StringKeyDictionary<Dalronia.Xml.IAttribute> values = Dalronia.Xml.AttributeFactory.CreateAttributeMap(
			0, "char",
			1, "margin",
			2, "page",
			3, "text");

		internal ContentKindAttribute(Tag elementTag, Tag attributeTag) : base(elementTag, attributeTag)
		{
		}

		public override void Parse(ParseContext context, Dalronia.Xml.IXmlNode node, System.Xml.IXmlLineInfo lineInfo, Dalronia.Xml.XmlTree tree)
		{
			// Only the keyword lookup is tried, with no second parse, before the error is
			// reported.
			if (!TryReadKeyword(context, node, values)) ReportInvalidValue(context, node, lineInfo, tree);
		}
	}
}
