/*
 * Parses an attribute value through TryReadInherit or TryParseFlagging and then ORs 8 into the
 * node's Flags. A value that both reject is reported, and it leaves Flags untouched.
 */
using System;
using System.Xml;

namespace Dalronia.Xml.Formatting.Attributes
{
	using ParseCallback = Dalronia.Xml.XmlTree;
	using FormatState = Dalronia.Xml.IXmlNode;
	using AttributeBase = Dalronia.Xml.Layout.Attributes.AttributeBase;
    class FlaggingAttributeParser : AttributeBase
    {
        public FlaggingAttributeParser(Tag tag, Tag alternateTag) : base(tag, alternateTag) { }
        public override void Parse(ParseContext value, FormatState state, IXmlLineInfo lineInfo, ParseCallback callback)
        {
            if (!TryReadInherit(value, state) &&
                !TryParseFlagging(value, state))
            {
                ReportInvalidValue(value, state, lineInfo, callback);
                // This return keeps ApplyFlags from running for a value that neither reader
                // accepted.
                return;
            }

            ApplyFlags(state);
        }

        public override void ApplyFlags(FormatState state)
        {
            // The OR keeps all other bits, so Flags 3 becomes 11, and a repeated call changes
            // nothing.
            state.Flags |= 8;
        }
    }
}
