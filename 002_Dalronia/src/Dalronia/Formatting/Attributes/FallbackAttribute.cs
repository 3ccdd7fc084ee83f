/*
 * Parses an attribute value that may be a bare number or raw text, and reports an invalid value
 * when neither form can be read.
 */
namespace Dalronia.Formatting.Attributes {
	using ParseContext = Dalronia.Xml.ParseContext;
	using EnumAttributeBase = Dalronia.Xml.Css.Attributes.CssAttributeParser;
	public class FallbackAttribute : EnumAttributeBase {
		internal FallbackAttribute(Tag parent, Tag tag) : base(parent,tag) {

		}

		public override void Parse(ParseContext scope, Dalronia.Xml.IXmlNode reader, System.Xml.IXmlLineInfo lineInfo, Dalronia.Xml.XmlTree content) {
			// Because of short-circuiting, raw text is tried only after the number read fails.
			if (!TryReadNumberOnly(scope,reader) && !TryReadRawText(scope,reader))
				ReportInvalidValue(scope,reader,lineInfo,content);
		}
	}

}
