/*
 * Recognizes display-hint keywords: seven keyword strings are paired with integer codes in a
 * per-instance map, and Parse passes that map to the inherited TryReadKeyword, calling
 * ReportInvalidValue with the node and its line info when the lookup returns false.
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

	public class DisplayHintAttribute : EnumAttributeBase {
		/// <summary>
		/// Codes run from 0 to 6 in the alphabetical order of the keywords, matching the pair order
		/// in the map.
		/// </summary>
		public const int AutoExpand = 0; // autoExp
		public const int Placeholder = 1; // bbPlcHdr
		public const int FormField = 2; // formFld
		public const int None = 3; // none
		public const int Normal = 4; // normal
		public const int Speller = 5; // speller
		public const int Toolbar = 6; // toolbar

		private readonly StringKeyDictionary<AttributeValue> keywords = AttributeFactory.CreateAttributeMap(
			AutoExpand, "autoExp",
			Placeholder, "bbPlcHdr",
			FormField, "formFld",
			None, "none",
			Normal, "normal",
			Speller, "speller",
			Toolbar, "toolbar");

		internal DisplayHintAttribute(Tag namespaceTag, Tag nameTag)
			: base(namespaceTag, nameTag) { }

		public override void Parse(ParseContext context, IXmlNode node, IXmlLineInfo lineInfo, XmlTree tree) {
			if (!TryReadKeyword(context, node, keywords))
				ReportInvalidValue(context, node, lineInfo, tree);
		}
	}
}
