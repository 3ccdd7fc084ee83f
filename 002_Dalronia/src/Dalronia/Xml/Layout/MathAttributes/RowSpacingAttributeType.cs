/*
 * Reads the attribute text as a run of lengths, one after another from a shared position, until no
 * length can be read or the text ends, then stores the list on the node or reports the value as
 * invalid.
 */
using Dalronia.Xml.Css.Attributes;
using Dalronia.Xml.Attributes;
using Dalronia.Xml.Layout.MathAttributes;

namespace Dalronia.Xml.Layout.MathAttributes
{
	using LengthValue = Dalronia.Xml.Attributes.NumberAttribute;
	using ValueListAttribute = Dalronia.Xml.Attributes.ListAttribute;
	using AttributeValue = Dalronia.Xml.IAttribute;
	using CssValueParser = Dalronia.Xml.Css.Attributes.CssAttributeParser;
    public class RowSpacingAttributeType : CssValueParser
    {
        internal RowSpacingAttributeType(Tag tag, Tag parentTag) : base(tag, parentTag) { }

        public override void Parse(ParseContext text, IXmlNode node, System.Xml.IXmlLineInfo lineInfo, XmlTree tree)
        {
            int position = 0;
            ValueListAttribute values = new Dalronia.Xml.Attributes.ListAttribute(10);
            // ReadLength moves position forward by reference, and a null result ends the loop.
            while (position < text.Length)
            {
                Dalronia.Xml.Attributes.LengthAttribute length = ReadLength(text, ref position);
                AttributeValue value = length;
                if (length == null)
                    break;
                values.Items.Add(value);
            }
            // The list is stored, keyed by this parser, only when SkipWhitespace returns false;
            // otherwise nothing is stored and the value is reported.
            if (!text.SkipWhitespace(ref position))
            {
                node.Attributes[this] = values;
                return;
            }
            ReportInvalidValue(text, node, lineInfo, tree);
        }
    }
}
