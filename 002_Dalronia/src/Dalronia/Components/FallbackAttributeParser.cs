/*
 * Parses an attribute that accepts only a number, reporting the value as invalid to the tree
 * whenever the base class's TryReadNumber rejects it.
 */
using System.Xml;

using Dalronia.Xml;
using FormatTemplate = Dalronia.Xml.ParseContext;

namespace Dalronia.Components
{
    internal class FallbackAttributeParser : AttributeNode
    {
        internal FallbackAttributeParser(Tag primaryTag, Tag secondaryTag)
            : base(primaryTag, secondaryTag) { }

        public override void Parse(FormatTemplate text, IXmlNode node, IXmlLineInfo lineInfo, XmlTree tree)
        {
            if (!TryReadNumber(text, node))
                ReportInvalidValue(text, node, lineInfo, tree);
        }
    }
}
