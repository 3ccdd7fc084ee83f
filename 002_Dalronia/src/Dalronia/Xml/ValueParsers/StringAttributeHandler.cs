/*
 * Stores an attribute's raw text, unchanged, as a StringAttribute on the node and does not use the
 * line information passed in.
 */
using Dalronia.Xml.Attributes;

namespace Dalronia.Xml.ValueParsers
{
	using StringAttribute = Dalronia.Xml.Attributes.StringAttribute;
	using ParseInput = Dalronia.Xml.ParseContext;
	using AttributeName = Dalronia.Xml.AttributeFactory;
	internal class StringAttributeHandler: Dalronia.Xml.Css.Attributes.CssAttributeParser
	{
		public StringAttributeHandler()
		{
		}
		public StringAttributeHandler(Tag elementTag, Tag attributeTag) : base(elementTag, attributeTag)
		{}
		public override void Parse(ParseInput input, IXmlNode node, System.Xml.IXmlLineInfo lineInfo, XmlTree tree)
		{
			// The handler, cast to AttributeFactory, is the key under which the string value is
			// stored on the node.
			node.Attributes[(AttributeName) this] = new StringAttribute(input.ToString());
		}
	}
}
