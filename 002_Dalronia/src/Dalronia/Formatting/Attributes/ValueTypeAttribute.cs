/*
 * Recognizes value-type keywords, pairing five short strings with codes 0 to 4 in a per-instance
 * map; Parse gives the map to the inherited TryReadKeyword and calls ReportInvalidValue with the
 * node's line info when it returns false.
 */
namespace Dalronia.Formatting.Attributes {
	using ParseContext = Dalronia.Xml.ParseContext;
	using IXmlNode = Dalronia.Xml.IXmlNode;
	using XmlTree = Dalronia.Xml.XmlTree;
	using EnumAttributeBase = Dalronia.Xml.Css.Attributes.CssAttributeParser;
	using AttributeValue = Dalronia.Xml.IAttribute;
	using System;
	using System.Xml;

	using Dalronia.Collections;
	using Dalronia.Xml;

	public class ValueTypeAttribute : EnumAttributeBase {
		public const int Bool = 0;   // b
		public const int Element = 1; // e
		public const int Number = 2;   // n
		public const int Nil = 3; // nil
		public const int String = 4; // str 

		/// <summary>
		/// Keywords are not all one letter: Nil and String pair with the longer nil and str.
		/// </summary>
		private readonly StringKeyDictionary<AttributeValue> keywords = AttributeFactory.CreateAttributeMap(
			Bool, "b",
			Element, "e",
			Number, "n",
			Nil, "nil",
			String, "str");

		internal ValueTypeAttribute(Tag namespaceTag, Tag nameTag)
			: base(namespaceTag, nameTag) { }

		public override void Parse(ParseContext context, IXmlNode node, IXmlLineInfo lineInfo, XmlTree tree) {
			if (!TryReadKeyword(context, node, keywords))
				ReportInvalidValue(context, node, lineInfo, tree);
		}
	}
}
