/*
 * Parses an attribute whose only accepted form is raw text: when the raw-text reader takes the
 * node the parse ends, and any other value is reported as invalid with its line information.
 */
namespace Dalronia.Xml.Layout.Attributes {
	using XmlParseInfo = Dalronia.Xml.XmlTree;
	using XmlNode2 = Dalronia.Xml.IXmlNode;
	using XmlContext = Dalronia.Xml.ParseContext;
	using Dalronia.Xml.Svg.Elements;
	using System.Xml;

	using Tag = global::Dalronia.Tag;

	public class ReferenceAttribute : AttributeBase {

		public ReferenceAttribute(Tag primaryTag, Tag secondaryTag) : base(primaryTag, secondaryTag) { }

		public override void Parse(XmlContext context, 
									XmlNode2 node,
									IXmlLineInfo lineInfo,
									XmlParseInfo settings) {
			if (TryReadRawText(context, node)) {
                return;
            }
			ReportInvalidValue(context, node, lineInfo, settings);
		}
	}
}
