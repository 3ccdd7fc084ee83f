/*
 * Parses an attribute of up to six numbers into a ListAttribute of LengthValue items. Entries are
 * read in order and separated by commas, and missing entries get identity defaults. The result is
 * stored on the node only when n22CB returns false; otherwise the base class handles the value.
 */
using System;
using Dalronia.Components;
using Dalronia.Layout;
using Dalronia.Xml;
using System.Xml;
using Dalronia.Xml.Attributes;
namespace Dalronia.Layout.Attributes
{
	using FormatTemplate = Dalronia.Xml.ParseContext;
	using NamedAttributeParser = Dalronia.Xml.Css.Attributes.CssAttributeParser;
    class MatrixAttributeParser : NamedAttributeParser
    {
        internal MatrixAttributeParser(Tag tag, Tag parentTag)
            : base(tag, parentTag)
        {
        }

        public override void Parse(FormatTemplate value, Dalronia.Xml.IXmlNode node, IXmlLineInfo lineInfo, XmlTree tree)
        {
            // Capacity is six. Slots 0 and 3 default to 1 and the other slots default to 0.
            ListAttribute matrix = new ListAttribute(6);
            int idx = 0, pos = 0;
            double val;
            FormatTemplate _source = value.Trim();
            while (idx < 6)
            {
                if (_source.n22CA(ref pos, out val))
                {
                    // A number with an 'f' suffix is divided by 65536, so 65536f becomes 1.0 and
                    // 32768f becomes 0.5.
                    if (_source[pos] == 'f')
                    {
                        pos++;
                        matrix.Items.Add(new LengthValue(val / 65536d));
                    }
                    else
                    {
                        matrix.Items.Add(new LengthValue(val));
                    }
                }
                else if (_source[pos] != ',')
                {
                    break;
                }
                else if (idx == 0 || idx == 3)
                {
                    matrix.Items.Add(new LengthValue(1d));
                }
                else
                {
                    matrix.Items.Add(new LengthValue(0d));
                }

                _source.n2B4E(',', ref pos);
                // idx follows the item count, and every path that does not break adds exactly one
                // item.
                idx = matrix.Items.Count;
            }

            if (!_source.n22CB(ref pos))
            {
                // A short list is padded with defaults, so "2,0,0,2" becomes 2,0,0,2,0,0.
                for (int i = matrix.Items.Count; i < 6; i++)
                {
                    matrix.Items.Add(new LengthValue((i == 0 || i == 3) ? 1d : 0d));
                }

                node.Attributes[this] = matrix;
            }
            else
            {
                // The base call gets the untrimmed value, not _source.
                base.n2F0C(value, node, lineInfo, tree);
            }
        }


    }
}
