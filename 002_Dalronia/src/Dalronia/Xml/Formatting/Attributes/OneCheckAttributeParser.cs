/*
 * Parses an attribute value through TryParseSingle alone, with no TryReadInherit step, and reports
 * the value as invalid when that call returns false.
 */
using System.Xml;

namespace Dalronia.Xml.Formatting.Attributes
{
	using ParseCallback = Dalronia.Xml.XmlTree;
	using FormatState = Dalronia.Xml.IXmlNode;
	using AttributeBase = Dalronia.Xml.Layout.Attributes.AttributeBase;
    class OneCheckAttributeParser : AttributeBase
    {
        public OneCheckAttributeParser(Tag tag, Tag alternateTag) : base(tag, alternateTag) { }
        public override void Parse(ParseContext value, FormatState state, IXmlLineInfo lineInfo, ParseCallback callback)
        {
            // Any false result goes to ReportInvalidValue with the node, line info and tree.
            if (!TryParseSingle(value, state))
            {
                ReportInvalidValue(value, state, lineInfo, callback);
            }
        }
    }
}
