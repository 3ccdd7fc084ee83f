/*
 * Parses an SVG attribute value by calling TryReadInherit and then TryReadKeyword, and calls
 * ReportInvalidValue with the line info and tree when neither accepts the input.
 */
using Dalronia.Xml.Attributes;
using Dalronia.Xml.Layout;
using System.Xml;

namespace Dalronia.Xml.Svg.Attributes
{
	using NodeStyle = Dalronia.Xml.XmlTree;
	using Node = Dalronia.Xml.IXmlNode;
	using ParseInput = Dalronia.Xml.ParseContext;
	using AttributeDefinition = Dalronia.Xml.Css.Attributes.CssAttributeParser;
    internal class DefaultAttributeParser : AttributeDefinition
    {
        internal DefaultAttributeParser(Tag firstTag, Tag secondTag)
            : base(firstTag, secondTag)
        {
        }

        public override void Parse(ParseInput input, Node node, IXmlLineInfo lineInfo, NodeStyle style)
        {
            // The && short-circuits, so the keyword reader runs only on input that the inherit
            // reader rejected.
            if (!TryReadInherit(input, node) && !TryReadKeyword(input, node))
                ReportInvalidValue(input, node, lineInfo, style);
        }
    }
}
