using System.Xml;

namespace Dalronia.Xml.Formatting.Attributes
{
    class DefaultAttributeParser : AttributeBase
    {
        public DefaultAttributeParser(Tag tag, Tag alternateTag) : base(tag, alternateTag) { }
        public override void Parse(ParseContext value, FormatState state, IXmlLineInfo lineInfo, ParseCallback callback)
        {
            // Only TryParseValue decides validity. Unlike most sibling parsers, there is no
            // separate inherit check first.
            if (!TryParseValue(value, state))
            {
                ReportInvalidValue(value, state, lineInfo, callback);
            }
        }
    }
}
