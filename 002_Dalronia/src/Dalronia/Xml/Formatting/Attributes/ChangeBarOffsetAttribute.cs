/*
 * Defines an inherited numeric attribute that defaults to 6.0 of kind Scale. Parse accepts only
 * what TryReadNumber reads and reports anything else.
 */
using System.Xml;
using System.Xml.Serialization;

using Dalronia.Xml.Attributes;
using Dalronia.Collections;


namespace Dalronia.Xml.Formatting.Attributes
{
	using NumberAttribute = Dalronia.Xml.Attributes.NumberAttribute;
	using ParseCallback = Dalronia.Xml.XmlTree;
	using FormatState = Dalronia.Xml.IXmlNode;
	using AttributeBase = Dalronia.Xml.Layout.Attributes.AttributeBase;
    internal class ChangeBarOffsetAttribute : AttributeBase
    {
        public ChangeBarOffsetAttribute( Tag tag, Tag ownerTag ) : base( tag, ownerTag ) 
		{
			DefaultValue = new NumberAttribute(6.0, AttributeKind.Scale);
			IsInherited = true;
		}

        public override void Parse(ParseContext value, FormatState state, System.Xml.IXmlLineInfo lineInfo, ParseCallback callback)
        {
            // No inherit keyword is tried here, so the word inherit is reported as invalid.
            if(!TryReadNumber(value, state))
            {
                ReportInvalidValue(value, state, lineInfo, callback);
            }
        }
    }
}
