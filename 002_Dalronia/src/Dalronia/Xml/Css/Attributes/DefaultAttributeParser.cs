/*
 * Parses an attribute value by trying two readers before the general parser.
 */
namespace Dalronia.Xml.Css.Attributes
{
	using ErrorCallback = Dalronia.Xml.XmlTree;
	using StyleNode = Dalronia.Xml.IXmlNode;
	using ValueReader = Dalronia.Xml.ParseContext;
	class DefaultAttributeParser : CssAttributeParser
	{
		public DefaultAttributeParser(Tag tag, Tag alternateTag) : base(tag, alternateTag)
		{
		}
		public override void Parse(ValueReader reader, StyleNode node, System.Xml.IXmlLineInfo lineInfo, ErrorCallback errorCallback)
		{
			// TryReadInherit runs only if TryReadNumber returns false; ParseValue runs only when
			// both return false.
			if (!TryReadNumber(reader, node) && !TryReadInherit(reader, node))
			{
				ParseValue(reader, node, lineInfo, errorCallback);
			}
		}
	}
}
