/*
 * Attribute parser on EnumAttributeBase whose Parse first tries the inherited n5EB1 on the node
 * and falls back to n23AB otherwise.
 */
using System.Xml;
using Dalronia.n220F.Pdf;
using Tag = Dalronia.n220F.Pdf.n2216;

namespace Dalronia.Spreadsheet.Attributes
{
    internal class ElementAttributeParser : EnumAttributeBase
    {
        public ElementAttributeParser()
        {
        }

        internal ElementAttributeParser(Tag tag, Tag itagRoot)
            : base(tag, itagRoot)
        {
        }

        public override void Parse(ParserContext context, Dalronia.Xml.XmlNode node, IXmlLineInfo lineInfo, Dalronia.Xml.ParseContext parseContext)
        {
            // When n5EB1 returns true, parsing ends here and lineInfo and parseContext go unused.
            if (!n5EB1(context, node))
                n23AB(context, node, lineInfo, parseContext);
        }
    }
}
