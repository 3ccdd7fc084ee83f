/*
 * Recognizes the tri-state keywords auto, off and on, mapping them to codes 0, 1 and 2 in a
 * per-instance map; Parse passes the map to the inherited TryReadKeyword and calls
 * ReportInvalidValue when the lookup returns false.
 */
namespace Dalronia.Formatting.Attributes {
	using ParseContext = Dalronia.Xml.ParseContext;
	using IXmlNode = Dalronia.Xml.IXmlNode;
	using XmlTree = Dalronia.Xml.XmlTree;
	using EnumAttributeBase = Dalronia.Xml.Css.Attributes.CssAttributeParser;
	using AttributeValue = Dalronia.Xml.IAttribute;
	using System.Xml;
	using Dalronia.Collections;
	using Dalronia.Xml;

	public class ToggleStateAttribute : EnumAttributeBase {
		public const int Auto = 0; // auto
		public const int Off = 1; // off
		public const int On = 2; // on

		/// <summary>
		/// Codes follow the keywords' alphabetical order, so Auto rather than Off holds 0.
		/// </summary>
		private readonly StringKeyDictionary<AttributeValue> keywords = AttributeFactory.CreateAttributeMap(
			Auto, "auto",
			Off, "off",
			On, "on");

		internal ToggleStateAttribute(Tag namespaceTag, Tag nameTag)
			: base(namespaceTag, nameTag) { }

		public override void Parse(ParseContext context, IXmlNode node, IXmlLineInfo lineInfo, XmlTree tree) {
			if (!TryReadKeyword(context, node, keywords))
				ReportInvalidValue(context, node, lineInfo, tree);
		}
	}
}
