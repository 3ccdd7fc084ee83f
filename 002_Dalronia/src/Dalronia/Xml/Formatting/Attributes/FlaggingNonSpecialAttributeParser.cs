/*
 * Parses an attribute value through TryReadInherit or TryParseNonSpecial and then ORs 8 into the
 * node's Flags. A value that both reject is reported, and Flags stays unchanged.
 */
using System;
using System.Xml;

namespace Dalronia.Xml.Formatting.Attributes
{
	using ParseCallback = Dalronia.Xml.XmlTree;
	using FormatState = Dalronia.Xml.IXmlNode;
	using AttributeBase = Dalronia.Xml.Layout.Attributes.AttributeBase;
    class FlaggingNonSpecialAttributeParser : AttributeBase
    {
        public FlaggingNonSpecialAttributeParser(Tag tag, Tag alternateTag) : base(tag, alternateTag) { }
        public override void Parse(ParseContext value, FormatState state, IXmlLineInfo lineInfo, ParseCallback callback)
        {
            if (!TryReadInherit(value, state) && 
                !TryParseNonSpecial(value, state))
            {
                ReportInvalidValue(value, state, lineInfo, callback);
                // Returning before ApplyFlags means the flag is set only for an accepted value.
                return;
            }

            ApplyFlags(state);
        }

        public override void ApplyFlags(FormatState state)
        {
            // The OR leaves other bits as they are: for example, Flags 1 becomes 9, and 9 stays 9.
            state.Flags |= 8;
        }
    }
}
