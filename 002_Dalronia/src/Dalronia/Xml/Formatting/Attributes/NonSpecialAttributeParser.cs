/*
 * Parses an attribute value through TryReadInherit or TryParseNonSpecial and reports it as invalid
 * only when both reject it. Unlike the flagging variant, it never touches Flags.
 */
using System.Xml;

namespace Dalronia.Xml.Formatting.Attributes
{
	using ParseCallback = Dalronia.Xml.XmlTree;
	using FormatState = Dalronia.Xml.IXmlNode;
	using AttributeBase = Dalronia.Xml.Layout.Attributes.AttributeBase;
    class NonSpecialAttributeParser : AttributeBase
    {
        public NonSpecialAttributeParser(Tag tag, Tag alternateTag) : base(tag, alternateTag) { }
        public override void Parse(ParseContext value, FormatState state, IXmlLineInfo lineInfo, ParseCallback callback)
        {
            // TryParseNonSpecial runs only when TryReadInherit returns false.
            if (!TryReadInherit(value, state) &&
                !TryParseNonSpecial(value, state))
            {
                ReportInvalidValue(value, state, lineInfo, callback);
            }
        }
    }
}
