/*
 * Defines an attribute limited to the keywords inherit, blank, not-blank and any, defaulting to
 * any. Parse accepts the value only if TryReadKeyword matches it against the table; otherwise it
 * reports the value as invalid.
 */
using System.Xml;

using Dalronia.Xml.Attributes;
using Dalronia.Xml.Css.Attributes;
using Dalronia.Collections;

namespace Dalronia.Xml.Formatting.Attributes
{
	using PropertyDefinition = Dalronia.Xml.AttributeFactory;
	using Collections = Dalronia.Collections;
	using ParseCallback = Dalronia.Xml.XmlTree;
	using FormatState = Dalronia.Xml.IXmlNode;
	using ValueAttribute = Dalronia.Xml.IAttribute;
	using AttributeBase = Dalronia.Xml.Layout.Attributes.AttributeBase;
    internal class BlankOrNotBlankAttribute : AttributeBase
    {
        public const int Inherit = 0;
        public const int Blank = 1;
        public const int NotBlank = 2;
        public const int Any = 3;

        /// <summary>
        /// The numbers mirror the constants above. The hyphenated spelling not-blank is the lookup
        /// key, and the default set by the constructor is the entry stored under any, numbered 3.
        /// </summary>
        private readonly Collections.StringKeyDictionary<ValueAttribute> Keywords =
            PropertyDefinition.CreateKeywords(
                0, "inherit", 
                1, "blank",
                2, "not-blank", 
                3, "any"
                );

        internal BlankOrNotBlankAttribute( Tag tag, Tag ownerTag ) : base( tag, ownerTag ) 
        {
            DefaultValue = Keywords["any"];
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
