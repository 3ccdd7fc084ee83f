/*
 * Defines an attribute that takes a length or one of inherit, auto, scale-to-fit,
 * scale-down-to-fit and scale-up-to-fit, defaulting to auto.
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
    internal class ContentSizeAttribute : AttributeBase
    {
        public const int Inherit = 0;
        public const int Auto = 1;
        public const int ScaleToFit = 2;
        public const int ScaleDownToFit = 3;
        public const int ScaleUpToFit = 4;

		/// <summary>
		/// The numbers 0 to 4 match the constants above, so a parsed scale-down-to-fit carries 3.
		/// </summary>
		private readonly Collections.StringKeyDictionary<ValueAttribute> Keywords =
            PropertyDefinition.CreateKeywords(
				0, "inherit", 
				1, "auto",
				2, "scale-to-fit",
				3, "scale-down-to-fit", 
				4, "scale-up-to-fit"
				);

        internal ContentSizeAttribute( Tag tag, Tag ownerTag ) : base( tag, ownerTag ) 
        {
            DefaultValue = Keywords["auto"];
        }

        public override void Parse(ParseContext value, FormatState state, System.Xml.IXmlLineInfo lineInfo, ParseCallback callback)
        {
            // A length is tried first and the keyword table only if that fails. The value is
            // reported only when both fail.
            if (!TryReadLength(value, state) && !TryReadKeyword(value, state, Keywords))
            {
				ReportInvalidValue(value, state, lineInfo, callback);
            }
		}
    }
}
