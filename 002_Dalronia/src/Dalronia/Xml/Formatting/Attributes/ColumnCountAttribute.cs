/*
 * Defines an attribute that takes an integer or inherit, defaulting to a NumberAttribute of 1.0
 * built without an AttributeKind.
 */
using System.Xml;

using Dalronia.Xml.Attributes;
using Dalronia.Xml.Css.Attributes;
using Dalronia.Collections;

namespace Dalronia.Xml.Formatting.Attributes
{
	using NumberAttribute = Dalronia.Xml.Attributes.NumberAttribute;
	using ParseCallback = Dalronia.Xml.XmlTree;
	using FormatState = Dalronia.Xml.IXmlNode;
	using AttributeBase = Dalronia.Xml.Layout.Attributes.AttributeBase;
    internal class ColumnCountAttribute : AttributeBase
    {
        public ColumnCountAttribute( Tag tag, Tag ownerTag ) : base( tag, ownerTag ) 
        {
            DefaultValue = new NumberAttribute(1.0);
        }

        public override void Parse(ParseContext value, FormatState state, System.Xml.IXmlLineInfo lineInfo, ParseCallback callback)
        {
            // The integer reader is tried before inherit, and the value is reported as invalid
            // only if both readers fail.
            if (!TryReadInteger(value, state) && !TryReadInherit(value, state))
            {
                ReportInvalidValue(value, state, lineInfo, callback);
            }
        }
    }
}
