/*
 * Parses a comma-separated list of numbers into a ListAttribute and stores it on the node only
 * when the whole list is accepted. Reading stops at the first item that is not a number, and the
 * checks after the loop decide the outcome.
 */
using System;
using System.Xml;
using Dalronia.Xml.Attributes;
using Dalronia.Xml.Layout;

namespace Dalronia.Xml.Svg.Attributes
{
	using NodeStyle = Dalronia.Xml.XmlTree;
	using Node = Dalronia.Xml.IXmlNode;
	using ParseInput = Dalronia.Xml.ParseContext;
	using AttributeDefinition = Dalronia.Xml.Css.Attributes.CssAttributeParser;
    internal class NumberListAttributeParser : AttributeDefinition
    {
        internal NumberListAttributeParser(Tag firstTag, Tag secondTag)
            : base(firstTag, secondTag)
        {
        }

        public override void Parse(ParseInput input, Node node, IXmlLineInfo lineInfo, NodeStyle style)
        {
            // Prepare.
            int start = 0;
            input.SkipWhitespace(ref start);

            // Parse.
            Dalronia.Xml.Attributes.ListAttribute result = new Dalronia.Xml.Attributes.ListAttribute();
            while (input.NextListItem(',', ref start))
            {
                // Number
                double number;
                // A failed number read ends the loop without reporting anything; the check after
                // the loop then judges the partial list.
                if (!input.TryReadNumber(ref start, out number))
                    break;

                // ok. add
                result.Items.Add(new Dalronia.Xml.Attributes.NumberAttribute(number));
            }

            // late error
            if (result.Items.Count <= 3 || input.SkipWhitespace(ref start))
                ReportInvalidValue(input, node, lineInfo, style);
            else
            {
                // Reached only with four or more numbers and a false result from the trailing
                // SkipWhitespace: "1,2,3" gives 3 items and is reported, while "1,2,3,4" is
                // stored. On rejection the node gets no new value.
                node.Attributes[this] = result;
                return;
            }
        }
    }
}
