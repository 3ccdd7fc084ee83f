/*
 * Parses an attribute value by trying TryReadInherit first and then TryParseExclusive, and reports
 * the value as invalid only when both return false.
 */
using System.Xml;

namespace Dalronia.Xml.Formatting.Attributes
{
	using ParseCallback = Dalronia.Xml.XmlTree;
	using FormatState = Dalronia.Xml.IXmlNode;
	using AttributeBase = Dalronia.Xml.Layout.Attributes.AttributeBase;
    class ExclusiveAttributeParser : AttributeBase
    {
        public ExclusiveAttributeParser(Tag tag, Tag alternateTag) : base(tag, alternateTag) { }
        public override void Parse(ParseContext value, FormatState state, IXmlLineInfo lineInfo, ParseCallback callback)
        {
            // Short-circuit order matters here: a value that TryReadInherit accepts is never
            // passed to TryParseExclusive.
            if (!TryReadInherit(value, state) && 
                !TryParseExclusive(value, state))
            {
                ReportInvalidValue(value, state, lineInfo, callback);
            }
        }
    }
}
