/*
 * Parses a CSS quotes value by reading consecutive quoted strings. The strings are stored on the
 * node as a list only when there are exactly two or four; any other count is reported as an
 * invalid value.
 */
namespace Dalronia.Xml.Css.Attributes {
	using ErrorHandler = Dalronia.Xml.XmlTree;
	using ElementNode = Dalronia.Xml.IXmlNode;
    using System.Xml;

    using Dalronia.Xml.Attributes;

    public class QuotesProperty : Dalronia.Xml.Css.Attributes.CssAttributeParser
    {
        public QuotesProperty(Tag tag, Tag baseTag) : base(tag, baseTag)
        {
        }

        public override void Parse(ParseContext value, ElementNode node, IXmlLineInfo lineInfo, ErrorHandler errorHandler)
        {
            int position = 0;
            var quotes = new ListAttribute(4);
            while (position < value.Length)
            {
                // Reading stops at the first character that is not a quote, or when SkipWhitespace
                // returns false; any text after that point is left unread.
                if (!value.SkipWhitespace(ref position) || (value[position] != '\'' && value[position] != '"'))
                {
                    break;
                }
                quotes.Items.Add((StringAttribute)ReadString(value, ref position));
            }

            // In CSS, quotes come in open/close pairs, so two strings make one pair and four make
            // two; three strings are rejected.
            if (quotes.Items.Count == 4 || quotes.Items.Count == 2)
            {
                node.Attributes[this] = quotes;
                node.Flags |= 0x4000;
            }
            else ReportInvalidValue(value, node, lineInfo, errorHandler);
        }
    }
}
