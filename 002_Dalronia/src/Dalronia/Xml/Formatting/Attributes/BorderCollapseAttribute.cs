/*
 * Defines an inherited attribute that takes inherit, collapse, collapse-with-precedence or
 * separate, defaulting to collapse. Parse checks the value against these keywords with
 * TryReadKeyword and reports it through ReportInvalidValue when none fits.
 */
using System.Xml;
using System.Xml.Serialization;

using Dalronia.Xml.Attributes;
using Dalronia.Collections;

namespace Dalronia.Xml.Formatting.Attributes
{
	using PropertyDefinition = Dalronia.Xml.AttributeFactory;
	using Collections = Dalronia.Collections;
	using ParseCallback = Dalronia.Xml.XmlTree;
	using FormatState = Dalronia.Xml.IXmlNode;
	using ValueAttribute = Dalronia.Xml.IAttribute;
	using AttributeBase = Dalronia.Xml.Layout.Attributes.AttributeBase;
    internal class BorderCollapseAttribute : AttributeBase
    {
        public const int Inherit = 0;
        public const int Collapse = 1;
        public const int CollapseWithPrecedence = 2;
        public const int Separate = 3;

        /// <summary>
        /// The numbers equal the constants above, so a stored value of 2 compares equal to
        /// CollapseWithPrecedence.
        /// </summary>
        private readonly Collections.StringKeyDictionary<ValueAttribute> Keywords =
            PropertyDefinition.CreateKeywords(
                0, "inherit", 
                1, "collapse",
                2, "collapse-with-precedence",
                3, "separate"
                );

        internal BorderCollapseAttribute( Tag tag, Tag ownerTag ) : base( tag, ownerTag ) 
        {
            DefaultValue = Keywords["collapse"];
            IsInherited = true;
        }

        public override void Parse(ParseContext value, FormatState state, System.Xml.IXmlLineInfo lineInfo, ParseCallback callback)
        {
            // Only this table is consulted; no number or length form is tried for this attribute.
            if (!TryReadKeyword(value, state, Keywords))
            {
                ReportInvalidValue(value, state, lineInfo, callback);
            }
        }
    }
}
