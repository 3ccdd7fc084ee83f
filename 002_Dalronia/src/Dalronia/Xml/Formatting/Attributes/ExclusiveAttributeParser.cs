using System.Xml;

namespace Dalronia.Xml.Formatting.Attributes
{
    class ExclusiveAttributeParser : AttributeBase
    {
        public ExclusiveAttributeParser(Tag tag, Tag alternateTag) : base(tag, alternateTag) { }
        public override void Parse(ParseContext value, FormatState state, IXmlLineInfo lineInfo, ParseCallback callback)
        {
            // Inherit is checked before the exclusive keywords. Only a value matching neither is
            // reported as invalid.
            if (!TryParseInherit(value, state) && 
                !TryParseExclusive(value, state))
            {
                ReportInvalidValue(value, state, lineInfo, callback);
            }
        }
    }
}
