/*
 * Attribute parser on EnumAttributeBase shaped like ElementAttributeParser, except that Parse
 * first tries the inherited n5845 before falling back to n23AB.
 */
using System.Xml;
using Dalronia.n220F.Pdf;
using Tag = Dalronia.n220F.Pdf.n2216;

namespace Dalronia.Spreadsheet.Attributes
{
    internal class NamespaceAttributeParser : EnumAttributeBase
    {
        public NamespaceAttributeParser()
        {
        }

        internal NamespaceAttributeParser(Tag tag, Tag itagRoot)
            : base(tag, itagRoot)
        {
        }

        public override void Parse(ParserContext context, Dalronia.Xml.XmlNode node, IXmlLineInfo lineInfo, Dalronia.Xml.ParseContext parseContext)
        {
            // Only a false result from n5845 reaches n23AB, the only call here that receives
            // lineInfo and parseContext.
            if (!n5845(context, node))
                n23AB(context, node, lineInfo, parseContext);
        }
    }
}
