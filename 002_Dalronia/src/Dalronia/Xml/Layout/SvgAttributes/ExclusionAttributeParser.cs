/*
 * Parses a style attribute that accepts only a number; a value the number reader rejects falls
 * through to the invalid-value report, which receives the context, node, line information and
 * settings.
 */
namespace Dalronia.Xml.Layout.SvgAttributes {
	using ParseSettings = Dalronia.Xml.XmlTree;
	using ElementNode = Dalronia.Xml.IXmlNode;
	using Dalronia.Xml.Svg;
	using Dalronia.Xml.Svg.Elements;

	using Tag = Dalronia.Xml.AttributeFactory;
	using System.Xml;

	internal class ExclusionAttributeParser : StyleAttributeBase {

		internal ExclusionAttributeParser(Tag primaryTag, Tag secondaryTag) : base(primaryTag, secondaryTag) { }

		public override void Parse(ParseContext             context, 
									ElementNode              node,
									IXmlLineInfo   lineInfo, 
									ParseSettings         settings) {

			if (TryReadNumber(context, node)) {
                return;
            }

			ReportInvalidValue(context, node, lineInfo, settings);
		}
	}
}
