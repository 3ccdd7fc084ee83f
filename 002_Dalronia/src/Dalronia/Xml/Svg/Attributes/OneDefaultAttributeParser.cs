/*
 * Parses an SVG attribute that accepts a plain number or a length, with the number 1 as the
 * default value.
 */
using System;
using Dalronia.Xml.Attributes;
using Dalronia.Xml.Layout;
using System.Xml;

namespace Dalronia.Xml.Svg.Attributes
{
	using Attribute = Dalronia.Xml.IAttribute;
	using NodeStyle = Dalronia.Xml.XmlTree;
	using Node = Dalronia.Xml.IXmlNode;
	using ParseInput = Dalronia.Xml.ParseContext;
	using AttributeDefinition = Dalronia.Xml.Css.Attributes.CssAttributeParser;
    internal class OneDefaultAttributeParser : AttributeDefinition
    {
        internal OneDefaultAttributeParser(Tag firstTag, Tag secondTag)
            : base(firstTag, secondTag)
        {
        }

        protected override Attribute DefaultValue
        {
            get
            {
                return new Dalronia.Xml.Attributes.NumberAttribute(1d);
            }
        }

        public override void Parse(ParseInput input, Node node, IXmlLineInfo lineInfo, NodeStyle style)
        {
            // The number reader is tried first, so input it accepts never reaches TryParseLength;
            // an invalid value is reported only when both return false.
            if (!TryParseNumber(input, node) && !TryParseLength(input, node))
                ReportInvalidValue(input, node, lineInfo, style);
        }
    }
}
