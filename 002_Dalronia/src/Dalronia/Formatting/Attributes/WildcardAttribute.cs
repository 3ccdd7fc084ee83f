/*
 * Parses an attribute value as hex or, failing that, as raw text, and reports it as invalid when
 * neither reader accepts it.
 */
namespace Dalronia.Formatting.Attributes {
	using ParseContext = Dalronia.Xml.ParseContext;
	using EnumAttributeBase = Dalronia.Components.AttributeNode;
	public class WildcardAttribute : EnumAttributeBase {
		internal WildcardAttribute(Tag tag, Tag alternateTag) :base(tag, alternateTag) {
		}
		
		public override void Parse(ParseContext context, Dalronia.Xml.IXmlNode node, System.Xml.IXmlLineInfo lineInfo, Dalronia.Xml.XmlTree tree) {
			// Short-circuiting means TryReadRawText runs only after ParseHex fails.
			if(!ParseHex(context, node) && !TryReadRawText(context, node))
				ReportInvalidValue(context, node, lineInfo, tree);
		}
	}
}
