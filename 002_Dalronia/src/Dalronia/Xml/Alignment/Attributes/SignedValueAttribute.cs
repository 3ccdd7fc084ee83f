/*
 * Parses an attribute value made of an optional sign and an integer into a
 * CompositeAttributeValue. The first item is a Relative or Absolute mode marker, and the second is
 * the number that ReadInteger returns. The composite is stored on the node only when both items
 * exist and all input was consumed; otherwise the base parser reports the value as invalid.
 */
using System.Xml;
using Dalronia.Xml.Attributes;
using Dalronia.Xml.Css;
using Dalronia.Xml.Html;

namespace Dalronia.Xml.Alignment.Attributes
{
	using HtmlDocument = Dalronia.Xml.XmlTree;
	using HtmlNode = Dalronia.Xml.IXmlNode;
	using ParseBuffer = Dalronia.Xml.ParseContext;
    internal class SignedValueAttribute : Dalronia.Xml.Css.Attributes.CssAttributeParser
    {
        internal SignedValueAttribute(Tag tag, Tag alternateTag) : base(tag, alternateTag) { }

        public override void Parse(ParseBuffer input, HtmlNode node, System.Xml.IXmlLineInfo lineInfo, HtmlDocument document)
        {
            Dalronia.Xml.Attributes.CompositeAttributeValue composite = new Dalronia.Xml.Attributes.CompositeAttributeValue();
            int result = 0;

            // result is the shared read position; the mode item is added only when SkipWhitespace
            // returns true.
            if (input.SkipWhitespace(ref result))
            {
                // A leading '+' or '-', as in "+3", selects Relative; "3" selects Absolute.
                if (input[result] == '+' || input[result] == '-')
                {
                    composite.Items.Add(new Dalronia.Xml.Attributes.AttributeValue(Dalronia.Xml.Css.ValueMode.Relative, null));
                }
                else
                {
                    composite.Items.Add(new Dalronia.Xml.Attributes.AttributeValue(Dalronia.Xml.Css.ValueMode.Absolute, null));
                }
            }

            AttributeValueBase number;

            if ((number = ReadInteger(input, ref result, node)) != null)
            {
                composite.Items.Add(number);
            }

            // A count of 2 means both the mode and the number were read; any unread trailing
            // characters fail the length check.
            if (result == input.Length && composite.Items.Count == 2)
            {
                node.Attributes[this] = composite;
            }
            else
            {
                base.ReportInvalidValue(input, node, lineInfo, document);
            }
        }
    }
}
