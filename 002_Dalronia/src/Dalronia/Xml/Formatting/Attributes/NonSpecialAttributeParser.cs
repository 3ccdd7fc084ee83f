using System.Xml;

namespace Dalronia.Xml.Formatting.Attributes
{
    class NonSpecialAttributeParser : AttributeBase
    {
        public NonSpecialAttributeParser(Tag tag, Tag alternateTag) : base(tag, alternateTag) { }
        public override void Parse(ParseContext value, FormatState state, IXmlLineInfo lineInfo, ParseCallback callback)
        {
            // Inherit is checked first. A value rejected by both checks is only reported and sets
            // no flag.
            if (!TryParseInherit(value, state) &&
                !TryParseNonSpecial(value, state))
            {
                ReportInvalidValue(value, state, lineInfo, callback);
            }
        }
    }
}
