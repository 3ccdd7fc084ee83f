/*
 * Defines an inherited color attribute. Parse passes the value to TryReadColorComplete together
 * with the shared CssColorTable.Colors table and reports it as invalid if that fails. There is no
 * keyword table of its own; color names come from the shared table.
 */
using System.Xml;
using System.Xml.Serialization;

using Dalronia.Xml.Attributes;
using Dalronia.Xml.Css.Attributes;
using Dalronia.Collections;

namespace Dalronia.Xml.Formatting.Attributes
{
	using ParseCallback = Dalronia.Xml.XmlTree;
	using FormatState = Dalronia.Xml.IXmlNode;
	using AttributeBase = Dalronia.Xml.Layout.Attributes.AttributeBase;
    internal class ChangeBarColorAttribute : AttributeBase
    {
        public ChangeBarColorAttribute( Tag tag, Tag ownerTag ) : base( tag, ownerTag ) 
		{
			IsInherited = true;
		}

        public override void Parse(ParseContext value, FormatState state, System.Xml.IXmlLineInfo lineInfo, ParseCallback callback)
        {
            if (!TryReadColorComplete(value, state, Dalronia.Xml.Styles.CssColorTable.Colors))
            {
                ReportInvalidValue(value, state, lineInfo, callback);
            }
        }
    }
}
