using System.Xml;

using Dalronia.Xml.Attributes;
using Dalronia.Xml.Parsing.Attributes;

namespace Dalronia.Xml.Attributes
{
	using ParseErrorSink = Dalronia.Xml.XmlTree;
	using AttributeNode = Dalronia.Xml.IXmlNode;
	using TagAttribute = Dalronia.Xml.Css.Attributes.CssAttributeParser;
	// *********************************************************************
    /// <summary>
    /// Parses an attribute value into a list of tokens.
    /// </summary>
    internal class AttributeListParser : TagAttribute
    {
        /// <summary>
        /// Initializes a new instance of the AttributeListParser class.
        /// </summary>
        public AttributeListParser()
        {
        }


        /// <summary>
        /// Initializes a new instance of the AttributeListParser class.
        /// </summary>
        internal AttributeListParser(Tag tag, Tag elseTag) :
            base(tag, elseTag)
        {
        }


        /// <summary>
        /// Reads the tokens of the value and stores them as a list on the node.
        /// </summary>
        public override void Parse(ParseContext context, AttributeNode node, IXmlLineInfo lineInfo, ParseErrorSink sink)
        {
            int position = 0;
            ItemListAttribute list = new ItemListAttribute(10);
            while (position < context.Length)
            {
                AttributeToken token = ReadToken(context, ref position);
                // A null token ends reading early, so any unread text is judged by the
                // trailing-content check below.
                if (token == null)
                {
                    break;
                }
                list.Items.Add(token);
            }

            // The list is stored only when nothing but tokens remains after position. Leftover
            // text, including text where ReadToken returned null, is reported as an invalid value
            // and the list is not stored.
            if (!context.SkipWhitespace(ref position))
            {
                node.Attributes[(AttributeKey)this] = list;
                return;
            }

            ReportInvalidValue(context, node, lineInfo, sink);
        }
    }
}
