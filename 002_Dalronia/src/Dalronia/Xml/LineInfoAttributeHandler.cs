/*
 * Stores an attribute's text together with the tree's current line and column, and marks each
 * handled node by setting one bit in its Depth.
 */
using System.Xml;
using Dalronia.Xml.Attributes;

namespace Dalronia.Xml
{
	using ParseInput = Dalronia.Xml.ParseContext;
	namespace Css
	{
	using ParseInput = Dalronia.Xml.ParseContext;
		internal class LineInfoAttributeHandler: Dalronia.Xml.Css.Attributes.CssAttributeParser
		{
			public LineInfoAttributeHandler()
			{
			}
			public LineInfoAttributeHandler(Tag elementTag, Tag attributeTag) : base(elementTag, attributeTag)
			{
			}
			public override void Parse(ParseInput input, IXmlNode node, System.Xml.IXmlLineInfo lineInfo, XmlTree tree)
			{
				// The handler itself, cast to AttributeFactory, is the key under which the
				// positioned value is stored on the node.
				node.Attributes[(Dalronia.Xml.AttributeFactory) this] = new PositionedValueAttribute(input.ToString(), tree.LineNumber, tree.LinePosition);
			}
			public override void ApplyFlags(IXmlNode node)
			{
				node.Depth |= 512;
			}
		}
	}
}
