/*
 * Parses a style attribute by storing its source text and position on the node, and flags the node
 * through its Depth value.
 */
using System.Xml;

using Dalronia.Xml.Attributes;

namespace Dalronia.Xml.Styles
{
	using ErrorHandler = Dalronia.Xml.XmlTree;
	using SourceReader = Dalronia.Xml.ParseContext;
	using LineInfoRecord = Dalronia.Xml.Attributes.PositionedValueAttribute;
    public class StyleAttribute : Dalronia.Xml.Css.Attributes.CssAttributeParser
    {
        public StyleAttribute(Tag tag, Tag parentTag)
            : base(tag, parentTag)
        { }

        public override void Parse(SourceReader source, IXmlNode node, IXmlLineInfo lineInfo, ErrorHandler handler)
        {
            // The record is keyed by this parser instance, so parsing the same node again replaces
            // the earlier record.
            node.Attributes[this] = new LineInfoRecord(source.ToString(), handler.LineNumber, handler.LinePosition);
        }

        public override void ApplyFlags(IXmlNode node)
        {
            // The bitwise OR adds this bit and keeps any bits already set in Depth.
            node.Depth |= 512;
        }
    }
}
