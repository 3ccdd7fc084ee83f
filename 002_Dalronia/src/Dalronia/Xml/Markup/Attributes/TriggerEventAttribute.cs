/*
 * Recognizes trigger-event keywords, pairing onLoad, onRequest, other and none with codes 1 to 4;
 * Parse passes the map to the inherited TryReadKeyword and calls ReportInvalidValue when it
 * returns false.
 */
namespace Dalronia.Xml.Markup.Attributes {
	using MarkupAttributeBase = Dalronia.Xml.Css.Attributes.CssAttributeParser;
	using AttributeValue = Dalronia.Xml.IAttribute;
	using System.Xml;
	using Dalronia.Collections;

	public class TriggerEventAttribute : MarkupAttributeBase {
		/// <summary>
		/// Codes start at 1, so 0 belongs to no keyword.
		/// </summary>
		public const int OnLoad = 1;
		public const int OnRequest = 2;
		public const int Other = 3;
		public const int None = 4;

		private readonly StringKeyDictionary<AttributeValue> keywords =
			AttributeFactory.CreateAttributeMap(
				OnLoad, "onLoad", OnRequest, "onRequest",
				Other, "other", None, "none");

		internal TriggerEventAttribute(Tag namespaceTag, Tag nameTag)
			: base(namespaceTag, nameTag) { }

		public override void Parse(ParseContext context, IXmlNode node, IXmlLineInfo lineInfo, XmlTree tree) {
			if (!TryReadKeyword(context, node, keywords))
				ReportInvalidValue(context, node, lineInfo, tree);
		}
	}
}
