/*
 * Parses an attribute value by trying TryReadInherit first and then TryParseExclusiveUnique, and
 * reports the value as invalid only when both return false.
 */
using System.Xml;

namespace Dalronia.Xml.Formatting.Attributes
{
	using ParseCallback = Dalronia.Xml.XmlTree;
	using FormatState = Dalronia.Xml.IXmlNode;
	using AttributeBase = Dalronia.Xml.Layout.Attributes.AttributeBase;
    class ExclusiveUniqueAttributeParser : AttributeBase
    {
        public ExclusiveUniqueAttributeParser(Tag tag, Tag alternateTag) : base(tag, alternateTag) { }
        public override void Parse(ParseContext value, FormatState state, IXmlLineInfo lineInfo, ParseCallback callback)
        {
            // Because the || chain short-circuits, TryParseExclusiveUnique runs only when
            // TryReadInherit returns false.
            if (!TryReadInherit(value, state) &&
                !TryParseExclusiveUnique(value, state))
            {
                ReportInvalidValue(value, state, lineInfo, callback);
            }
        }
    }
}
