using System.Xml;

namespace Dalronia.Xml.Formatting.Attributes
{
    class ExclusiveUniqueAttributeParser : AttributeBase
    {
        public ExclusiveUniqueAttributeParser(Tag tag, Tag alternateTag) : base(tag, alternateTag) { }
        public override void Parse(ParseContext value, FormatState state, IXmlLineInfo lineInfo, ParseCallback callback)
        {
            // Inherit is tried before TryParseExclusiveUnique. A value matching neither is only
            // reported, and no node flag is set.
            if (!TryParseInherit(value, state) &&
                !TryParseExclusiveUnique(value, state))
            {
                ReportInvalidValue(value, state, lineInfo, callback);
            }
        }
    }
}
