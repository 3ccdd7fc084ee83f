/*
 * Accepts an attribute value only when TryReadKeyword accepts it, and otherwise reports the value
 * as invalid using the node, line info and tree.
 */
using System.Xml;

namespace Dalronia.Xml.Formatting.Attributes
{
	using ParseCallback = Dalronia.Xml.XmlTree;
	using FormatState = Dalronia.Xml.IXmlNode;
	using AttributeBase = Dalronia.Xml.Layout.Attributes.AttributeBase;
    class DefaultAttributeParser : AttributeBase
    {
        public DefaultAttributeParser(Tag tag, Tag alternateTag) : base(tag, alternateTag) { }
        public override void Parse(ParseContext value, FormatState state, IXmlLineInfo lineInfo, ParseCallback callback)
        {
            // This parser has no TryReadInherit fallback, so a value the keyword reader rejects
            // goes straight to the error report.
            if (!TryReadKeyword(value, state))
            {
                ReportInvalidValue(value, state, lineInfo, callback);
            }
        }
    }
}
