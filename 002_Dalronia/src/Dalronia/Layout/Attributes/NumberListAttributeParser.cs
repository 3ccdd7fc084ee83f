/*
 * Parses a list of numbers or lengths, separated by commas or whitespace, into a ListAttribute
 * stored on the node. Each loop step adds one entry, and an empty entry before a comma counts as
 * 0. The list is kept only when parsing reaches the end of the value with at least one item;
 * otherwise the value is reported as invalid.
 */
using Dalronia.Xml;
using Dalronia.Xml.Attributes;
using System.Xml;

namespace Dalronia.Layout.Attributes
{
	using FormatTemplate = Dalronia.Xml.ParseContext;
	using NamedAttributeParser = Dalronia.Xml.Css.Attributes.CssAttributeParser;
    class NumberListAttributeParser : NamedAttributeParser
    {
        internal NumberListAttributeParser(Tag tag, Tag parentTag)
            : base(tag, parentTag)
        {
        }

        public override void Parse(FormatTemplate value, IXmlNode node, IXmlLineInfo lineInfo, XmlTree tree)
        {
            int pos = 0;
            Dalronia.Xml.Attributes.ListAttribute numbers = new Dalronia.Xml.Attributes.ListAttribute();
            while (value.SkipWhitespace(ref pos))
            {
                Dalronia.Xml.Attributes.LengthAttribute _val;
                // A null result means no entry could be read at pos, and only a comma there keeps
                // the loop going.
                if ((_val = ReadNumberOrLength(value, ref pos)) == null)
                {
                    if (!value.SkipSeparator(',', ref pos))
                    {
                        break;
                    }
                    else
                    {
                        _val = new Dalronia.Xml.Attributes.NumberAttribute(0d);
                    }
                }
                else
                {
                    // After a read entry the comma is optional, so "1 2" and "1,2" both yield two
                    // items.
                    value.SkipOptionalSeparator(',', ref pos);
                }

                numbers.Items.Add(_val);
            }

            // A break leaves pos short of the end, so trailing text such as "1,x" fails here. An
            // empty value fails the item-count check.
            if (pos == value.Length && numbers.Items.Count > 0)
            {
                node.Attributes[this] = numbers;
            }
            else
            {
                ReportInvalidValue(value, node, lineInfo, tree);
            }
        }
    }
}
