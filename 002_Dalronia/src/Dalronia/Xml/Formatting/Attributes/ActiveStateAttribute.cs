/*
 * Defines an attribute whose value must be one of six keywords, from inherit to focus. Parse gives
 * the raw value and the keyword table to TryReadKeyword; if that fails, it passes the same value,
 * state, line info and callback to ReportInvalidValue.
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
	internal class ActiveStateAttribute : AttributeBase
    {
        public const int Inherit = 0;
        public const int Link = 1;
        public const int Visited = 2;
        public const int Active = 3;
        public const int Hover = 4;
        public const int Focus = 5;

		/// <summary>
		/// Each keyword's number equals the constant of the same name above, so code comparing a
		/// parsed value with Link or Hover uses the same numbers. Adding a keyword means adding
		/// both the pair here and the constant. The table is built once for each attribute
		/// instance.
		/// </summary>
		private readonly Collections.StringKeyDictionary<ValueAttribute> Keywords =
            PropertyDefinition.CreateKeywords(
				0, "inherit", 
				1, "link",
				2, "visited",
				3, "active", 
				4, "hover", 
				5, "focus"
				);

        internal ActiveStateAttribute( Tag tag, Tag ownerTag ) : base( tag, ownerTag ) {}

        public override void Parse(ParseContext value, FormatState state, System.Xml.IXmlLineInfo lineInfo, ParseCallback callback)
        {
            if(!TryReadKeyword(value, state, Keywords))
            {
                ReportInvalidValue(value, state, lineInfo, callback);
            }
        }
	}
}
