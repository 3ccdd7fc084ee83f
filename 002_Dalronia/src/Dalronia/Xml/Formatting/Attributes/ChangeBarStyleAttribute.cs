/*
 * Defines an inherited attribute limited to ten keywords (none, hidden, dotted, dashed, solid,
 * double, groove, ridge, inset and outset), defaulting to none. Parse looks the value up in that
 * table through TryReadKeyword and reports it as invalid when no entry fits.
 */
using System;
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
    internal class ChangeBarStyleAttribute : AttributeBase
    {
        public const int None = 1;
        public const int Hidden = 2;
        public const int Dotted = 3;
        public const int Dashed = 4;
        public const int Solid = 5;
        public const int Double = 6;
        public const int Groove = 7;
        public const int Ridge = 8;
        public const int Inset = 9;
        public const int Outset = 10;

        /// <summary>
        /// The numbers run from 1 to 10 in the same order as the constants. With no inherit entry,
        /// the word inherit is reported as invalid, and the default set below is the none entry,
        /// numbered 1.
        /// </summary>
        private readonly Collections.StringKeyDictionary<ValueAttribute> Keywords =
            PropertyDefinition.CreateKeywords(
                1, "none", 
                2, "hidden", 
                3, "dotted", 
                4, "dashed",
                5, "solid", 
                6, "double", 
                7, "groove", 
                8, "ridge",
                9, "inset", 
                10, "outset"
                );

        internal ChangeBarStyleAttribute( Tag tag, Tag ownerTag ) : base( tag, ownerTag ) 
		{
			DefaultValue = Keywords["none"];
			IsInherited = true;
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
