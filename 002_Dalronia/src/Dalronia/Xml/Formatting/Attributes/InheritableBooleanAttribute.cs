/*
 * Defines a true/false attribute that also accepts inherit, with the default and inheritance
 * chosen by the caller. Parse accepts only the three keywords and reports anything else.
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
    internal class InheritableBooleanAttribute : AttributeBase
    {
        public const int Inherit = 0;
        public const int False = 1;
        public const int True = 2;

        /// <summary>
        /// inherit is numbered 0, matching the Inherit constant, while false and true keep the
        /// numbers 1 and 2 that they have in the plain boolean attribute.
        /// </summary>
        private readonly Collections.StringKeyDictionary<ValueAttribute> Keywords =
            PropertyDefinition.CreateKeywords(
                0, "inherit", 
                1, "false", 
                2, "true"
                );

        internal InheritableBooleanAttribute(Tag tag, Tag ownerTag, bool defaultValue, bool inherited) : base( tag, ownerTag ) 
		{
            this.IsInherited = inherited;
            // The default can only be true or false. For example, defaultValue false looks up
            // false, numbered 1; this constructor never makes inherit the default.
            this.DefaultValue = Keywords[defaultValue ? "true" : "false"];
        }

        public override void Parse(ParseContext value, FormatState state, System.Xml.IXmlLineInfo lineInfo, ParseCallback callback)
        {
            if (!TryReadKeyword(value, state, Keywords))
            {
                ReportInvalidValue(value, state, lineInfo, callback);
            }
        }
    }
}
