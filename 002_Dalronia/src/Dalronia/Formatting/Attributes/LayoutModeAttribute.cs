/*
 * Recognizes layout-mode values written as single-letter keywords: seven letters are paired with
 * integer codes in a per-instance map that Parse hands to the inherited TryReadKeyword, reporting
 * an invalid value through ReportInvalidValue when it returns false.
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

	public class LayoutModeAttribute : EnumAttributeBase {
		public const int Clip = 0;     // c
		public const int Keep = 1;     // k
		public const int Multiple = 2; // m
		public const int Pair = 3;     // p
		public const int Right = 4;    // r
		public const int Section = 5;  // s
		public const int Vertical = 6; // v

		/// <summary>
		/// Pairs are laid out two per line, code then letter, and the codes 0 to 6 follow the
		/// letters' alphabetical order.
		/// </summary>
		private readonly StringKeyDictionary<AttributeValue> keywords = AttributeFactory.CreateAttributeMap(
			Clip, "c", Keep, "k",
			Multiple, "m", Pair, "p",
			Right, "r", Section, "s",
			Vertical, "v");

		internal LayoutModeAttribute(Tag namespaceTag, Tag nameTag)
			: base(namespaceTag, nameTag) { }

		public override void Parse(ParseContext context, IXmlNode node, IXmlLineInfo lineInfo, XmlTree tree) {
			if (!TryReadKeyword(context, node, keywords))
				ReportInvalidValue(context, node, lineInfo, tree);
		}
	}
}
