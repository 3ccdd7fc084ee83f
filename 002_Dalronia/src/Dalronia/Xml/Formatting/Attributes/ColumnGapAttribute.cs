/*
 * Defines an attribute that takes a length or inherit, defaulting to 12.0 of kind Scale.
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
    internal class ColumnGapAttribute : AttributeBase
    {
        public ColumnGapAttribute( Tag tag, Tag ownerTag ) : base( tag, ownerTag ) 
        {
            DefaultValue = new NumberAttribute(12.0, AttributeKind.Scale);
		}

        public override void Parse(ParseContext value, FormatState state, System.Xml.IXmlLineInfo lineInfo, ParseCallback callback)
        {
            // The length reader runs first, and TryReadInherit runs only if it fails. When neither
            // reads the value, ReportInvalidValue receives it along with the line info and
            // callback.
            if (!TryReadLength(value, state) && !TryReadInherit(value, state))
            {
                ReportInvalidValue(value, state, lineInfo, callback);
            }
        }
    }
}
