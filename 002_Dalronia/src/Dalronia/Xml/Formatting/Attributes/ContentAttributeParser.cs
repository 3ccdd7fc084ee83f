/*
 * Parses an attribute value through TryParseContent alone, with no TryReadInherit step, and sends
 * any value it rejects to ReportInvalidValue together with the node, line info and tree.
 */
using System.Xml;

namespace Dalronia.Xml.Formatting.Attributes
{
	using ParseCallback = Dalronia.Xml.XmlTree;
	using FormatState = Dalronia.Xml.IXmlNode;
	using AttributeBase = Dalronia.Xml.Layout.Attributes.AttributeBase;
    class ContentAttributeParser : AttributeBase
    {
        public ContentAttributeParser(Tag tag, Tag alternateTag) : base(tag, alternateTag) { }

        public override void Parse(ParseContext value, FormatState state, IXmlLineInfo lineInfo, ParseCallback callback)
        {
            // A false result is the only path to an error report, and success needs no further
            // step in this class.
            if (!TryParseContent(value, state))
            {
                ReportInvalidValue(value, state, lineInfo, callback);
            }
        }
    }
}
