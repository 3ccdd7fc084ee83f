/*
 * Parses an attribute value by trying two readers in turn, the inherit reader first and then the
 * identifier reader, and reports an invalid value only when neither accepts it.
 */
namespace Dalronia.Xml.Layout.Attributes {
	using XmlParseInfo = Dalronia.Xml.XmlTree;
	using XmlNode2 = Dalronia.Xml.IXmlNode;
	using XmlContext = Dalronia.Xml.ParseContext;
	using System.Xml;
	using Dalronia.Xml.Svg.Elements;

	using Tag = global::Dalronia.Tag;

	public class ColorProfileNameAttribute : AttributeBase {

		public ColorProfileNameAttribute(Tag primaryTag, Tag secondaryTag) : base(primaryTag, secondaryTag) { }

		public override void Parse(XmlContext context, 
									XmlNode2 node,
									IXmlLineInfo lineInfo,
									XmlParseInfo settings) {

			if (TryReadInherit(context, node)) {
                return;
            }
			if (TryReadIdentifier(context, node)) {
                return;
            }

			// Reached only after both readers have refused the node.
			ReportInvalidValue(context, node, lineInfo, settings);
		}
	}
}
