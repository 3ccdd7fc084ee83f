/*
 * Parses an attribute by trying element-content registration first, then the default parse.
 */
using System.Xml;
using Dalronia.Xml;

namespace Dalronia.Schema.Attributes
{
    internal class GuardedAttributeParser : AttributeParserBase
    {
        public GuardedAttributeParser()
        {}

        internal GuardedAttributeParser(Tag first, Tag second): base(first, second)
        { }

        public override void Parse(ParseContext context, Dalronia.Xml.AttributeNode node, IXmlLineInfo lineInfo, ParseErrorSink errors)
        {
            // When registration returns true, ParseDefault is skipped, so the error sink is never
            // used for that node.
            if (!RegisterElementContent(context, node))
                ParseDefault(context, node, lineInfo, errors);
        }
    }
}
