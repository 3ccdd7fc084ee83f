/*
 * Defines an attribute that takes inherit, start, end, left, right, inside, outside, both or none,
 * defaulting to none. Parse accepts only a keyword from that table and otherwise reports the
 * value.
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
    internal class ClearAttribute : AttributeBase
    {
        public const int Inherit = 0;
        public const int Start = 1;
        public const int End = 2;
        public const int Left = 3;
        public const int Right = 4;
        public const int Inside = 5;
        public const int Outside = 6;
        public const int Both = 7;
        public const int None = 8;

        /// <summary>
        /// The numbers 0 to 8 mirror the constants: both is 7 and none is 8, so the default entry
        /// carries 8.
        /// </summary>
        private readonly Collections.StringKeyDictionary<ValueAttribute> Keywords =
            PropertyDefinition.CreateKeywords(
                0, "inherit", 
                1, "start", 
                2, "end", 
                3, "left", 
                4, "right",
                5, "inside", 
                6, "outside", 
                7, "both", 
                8, "none"
                );

        internal ClearAttribute( Tag tag, Tag ownerTag ) : base( tag, ownerTag ) 
        {
            // IsInherited is not set here, so it keeps whatever value the base constructor gives
            // it.
            DefaultValue = Keywords["none"];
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
