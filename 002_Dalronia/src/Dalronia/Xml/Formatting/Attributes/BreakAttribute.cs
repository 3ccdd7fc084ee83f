/*
 * Defines an attribute that takes inherit, auto, column, page, even-page or odd-page, defaulting
 * to auto. Once a keyword is accepted, Parse calls ApplyFlags, which sets a bit on the state. A
 * rejected value is reported and leaves those bits unchanged.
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
    internal class BreakAttribute : AttributeBase
    {
        public const int Inherit = 0;
        public const int Auto = 1;
        public const int Column = 2;
        public const int Page = 3;
        public const int EvenPage = 4;
        public const int OddPage = 5;

        /// <summary>
        /// The numbers match the constants; for example, even-page is 4 and odd-page is 5.
        /// </summary>
        private readonly Collections.StringKeyDictionary<ValueAttribute> Keywords =
            PropertyDefinition.CreateKeywords(
				0, "inherit", 
				1, "auto",
				2, "column",
				3, "page", 
				4, "even-page", 
				5, "odd-page"
				);

        internal BreakAttribute( Tag tag, Tag ownerTag ) : base( tag, ownerTag ) 
        {
            DefaultValue = Keywords["auto"];
        }

        public override void Parse(ParseContext value, FormatState state, System.Xml.IXmlLineInfo lineInfo, ParseCallback callback)
        {
            if(!TryReadKeyword(value, state, Keywords))
            {
                ReportInvalidValue(value, state, lineInfo, callback);
            }
           else
            {
                ApplyFlags(state);
            }
        }

        public override void ApplyFlags(FormatState state)
		{
			 // Bitwise OR sets the bit with value 32 and keeps all other bits of Depth, so calling
			 // this more than once has the same effect as calling it once.
			 state.Depth |= 32;
		}
	}
}
