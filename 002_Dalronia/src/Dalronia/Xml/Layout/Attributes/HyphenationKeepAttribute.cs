/*
 * Parses a hyphenation-keep attribute as inherit, auto, column or page. It defaults to auto and is
 * marked as inherited, and unrecognised input gives a parse warning.
 */
using Dalronia.Collections;
using Dalronia.Xml.Attributes;

namespace Dalronia.Xml.Layout.Attributes
{
	using AttributeValue = Dalronia.Xml.IAttribute;
	using XmlParseInfo = Dalronia.Xml.XmlTree;
	using XmlNode2 = Dalronia.Xml.IXmlNode;
	using XmlContext = Dalronia.Xml.ParseContext;
    public class HyphenationKeepAttribute : AttributeBase
    {
	    public const int Inherit = 0;
		public const int Auto = 1;
		public const int Column = 2;
		public const int Page = 3;

		private readonly StringKeyDictionary<AttributeValue> attributes =
			AttributeFactory.CreateAttributeMap(
				Inherit, "inherit",
				Auto, "auto",
				Column, "column",
				Page, "page"
			);

		internal HyphenationKeepAttribute(Tag tag, Tag parentTag)
			: base(tag, parentTag)
		{
			// The default is taken from the same map that is used for parsing.
			this.DefaultValue = attributes["auto"];
			this.Inherited = true;
		}

		#region Parsing

		public override void Parse(XmlContext reader, XmlNode2 param, System.Xml.IXmlLineInfo info, XmlParseInfo source)
		{
			if (!TryReadKeyword(reader, param, attributes))
			{
				ParseWarning(reader, param, info, source);
			}
		}

		#endregion
    }
}
