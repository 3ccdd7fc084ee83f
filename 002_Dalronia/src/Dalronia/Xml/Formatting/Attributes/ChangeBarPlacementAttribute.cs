/*
 * Defines an inherited attribute with seven keywords (start, end, left, right, inside, outside and
 * alternate), defaulting to start. Parse accepts a keyword from the table or reports the value as
 * invalid.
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
    internal class ChangeBarPlacementAttribute : AttributeBase
    {
        public const int Start = 1;
        public const int End = 2;
        public const int Left = 3;
        public const int Right = 4;
        public const int Inside = 5;
        public const int Outside = 6;
        public const int Alternate = 7;

        /// <summary>
        /// The numbers start at 1 and match the constants. There is no inherit entry or zero
        /// constant, so TryReadKeyword rejects inherit instead of treating it specially.
        /// </summary>
        private readonly Collections.StringKeyDictionary<ValueAttribute> Keywords =
            PropertyDefinition.CreateKeywords(
                1, "start", 
                2, "end", 
                3, "left", 
                4, "right",
                5, "inside", 
                6, "outside", 
                7, "alternate"
                );

        internal ChangeBarPlacementAttribute( Tag tag, Tag ownerTag ) : base( tag, ownerTag ) 
		{
			DefaultValue = Keywords["start"];
			IsInherited = true;
		}

        public override void Parse(ParseContext value, FormatState state, System.Xml.IXmlLineInfo lineInfo, ParseCallback callback)
        {
            if(!TryReadKeyword(value, state, Keywords))
            {
                ReportInvalidValue(value, state, lineInfo, callback);
            }
        }
    }
}
