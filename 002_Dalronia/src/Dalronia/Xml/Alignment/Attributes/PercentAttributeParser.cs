/*
 * Parses a number list, one number per item, where a trailing '%' marks a percent and no suffix
 * marks a factor. The result is stored on the node under this parser as key only when parsing
 * succeeds, and otherwise the value is reported invalid.
 */
using Dalronia.Xml.Attributes;
using Dalronia.Xml.Css.Attributes;
using Dalronia.Xml.Html;

namespace Dalronia.Xml.Alignment.Attributes
{
	using AttributeValue = Dalronia.Xml.IAttribute;
	using HtmlDocument = Dalronia.Xml.XmlTree;
	using HtmlNode = Dalronia.Xml.IXmlNode;
	using ParseBuffer = Dalronia.Xml.ParseContext;
	internal class PercentAttributeParser : CssAttributeParser {
		internal PercentAttributeParser(Tag primaryTag, Tag secondaryTag)
			: base(primaryTag, secondaryTag) {
		}

		public override void Parse(ParseBuffer value, HtmlNode node, System.Xml.IXmlLineInfo lineInfo, HtmlDocument document) {
			int i = 0;
			AttributeValue parsedValue = ReadAttributeList(value, ref i);
			// Both checks must pass, so leftover text such as "50%x" counts as invalid even if the
			// numbers parsed.
			if (i == value.Length && parsedValue != null) {
				node.Attributes[this] = parsedValue;
				return;
			}
			base.ReportInvalidValue(value, node, lineInfo, document);
		}

		protected override AttributeKind ParseUnitSuffix(ParseBuffer input, ref int position) {
			// For "50%" the '%' is consumed and gives Percent, while for "2" nothing is consumed
			// and Factor is returned.
			if (input[position] == '%') {
				position++;
				return AttributeKind.Percent;
			}
			return AttributeKind.Factor;
		}

		protected override AttributeValue ReadListItem(ParseBuffer value, ref int position) {
			return base.ReadNumber(value, ref position);
		}
	}
}
