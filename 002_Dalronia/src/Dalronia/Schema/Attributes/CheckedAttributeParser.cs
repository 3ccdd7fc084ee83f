/*
 * Parses an attribute by trying specialized registrations first, then the default parse.
 */
using System.Xml;
using Dalronia.Xml;

namespace Dalronia.Schema.Attributes
{
    internal class CheckedAttributeParser : AttributeParserBase
    {
        public CheckedAttributeParser()
        {}

        internal CheckedAttributeParser(Tag first, Tag second) : base(first, second)
        { }

        public override void Parse(ParseContext context, AttributeNode node, IXmlLineInfo lineInfo, ParseErrorSink errors)
        {
            // The image-size check runs only if the PDF check returns false; default parsing runs
            // only if both do.
            if (!RegisterPdfAttributes(context, node) &&
                !RegisterImageSizeAttribute(context, node))
                ParseDefault(context, node, lineInfo, errors);
        }
    }
}
