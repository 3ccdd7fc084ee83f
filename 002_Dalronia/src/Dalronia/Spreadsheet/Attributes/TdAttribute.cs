/*
 * Parses an attribute value by trying inherited helpers in turn: a special value first, then a
 * reference, with enum parsing only as the fallback.
 */
using Dalronia.Xml;
using System.Xml;

namespace Dalronia.Spreadsheet.Attributes
{
    internal class TdAttribute : EnumAttributeBase
    {
        public TdAttribute()
        {
        }

        internal TdAttribute(Tag tag, Tag attrTag)
            : base(tag, attrTag) { }

        public override void Parse(ParserContext context, Dalronia.Xml.XmlNode node, IXmlLineInfo lineInfo, Dalronia.Xml.ParseContext parseContext)
        {
            // Short-circuit order matters: once a special value parses, no reference is attempted.
            if (!TryParseSpecialValue(context, node) && !TryParseReference(context, node))
            {
                ParseEnumValue(context, node, lineInfo, parseContext);
            }
        }
    }
}
