/*
 * Hands the whole attribute value to PathDataAttribute.Parse and attaches the resulting
 * ListAttribute to the node, adding no state or checks of its own beyond the CssAttributeParser
 * base.
 */
using Dalronia.Drawing;
using Dalronia.Xml;
using Dalronia.Xml.Attributes;
using Dalronia.Text;
using Dalronia.Layout.Attributes;

namespace Dalronia.Layout.Attributes {
	using FormatTemplate = Dalronia.Xml.ParseContext;
	using NamedAttributeParser = Dalronia.Xml.Css.Attributes.CssAttributeParser;
	internal class SingleValueParser : NamedAttributeParser {
		internal SingleValueParser( Tag primaryTag, Tag secondaryTag )
		: base(primaryTag, secondaryTag)
		{
		}

		public override void Parse( FormatTemplate text, Dalronia.Xml.IXmlNode node, System.Xml.IXmlLineInfo lineInfo, Dalronia.Xml.XmlTree tree) {
			int position = 0;
			// Because position starts at 0, the parser sees the attribute text from its beginning.
			Dalronia.Xml.Attributes.ListAttribute attribute= PathDataAttribute.Parse(text, ref position);
			// Only a successful parse is stored, keyed by this parser; otherwise the value is
			// reported as invalid.
			if (attribute != null) {
				node.Attributes[this]= attribute;
				return;
			}
			ReportInvalidValue(text, node, lineInfo, tree);
		}

	}
}
