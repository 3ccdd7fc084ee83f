/*
 * Defines an inherited width attribute that takes either a number or one of thin, medium and
 * thick, defaulting to medium.
 */
using System.Xml;
using System.Xml.Serialization;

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
    internal class ChangeBarWidthAttribute : AttributeBase
    {
        public const int Thin = 1;
        public const int Medium = 2;
        public const int Thick = 3;

        private readonly Collections.StringKeyDictionary<ValueAttribute> Keywords =
            PropertyDefinition.CreateKeywords(
				1, "thin",
				2, "medium", 
				3, "thick"
				);

        internal ChangeBarWidthAttribute( Tag tag, Tag ownerTag ) : base( tag, ownerTag ) 
		{
			DefaultValue = Keywords["medium"];
			IsInherited = true;
		}

        public override void Parse(ParseContext value, FormatState state, System.Xml.IXmlLineInfo lineInfo, ParseCallback callback)
        {
            // The number reader runs first, and the keyword table is tried only if it fails; the
            // value is reported only when both fail. With no inherit entry in the table, the word
            // inherit is reported as invalid.
            if(!TryReadNumber(value, state) && !TryReadKeyword(value, state, Keywords))
            {
                ReportInvalidValue(value, state, lineInfo, callback);
            }
        }
    }
}
