/*
 * Defines an inherited attribute that chooses among nine keywords: inherit, before, after, start,
 * end, top, bottom, left and right. It defaults to before, and Parse either accepts a keyword from
 * the table or reports the value as invalid.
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
    internal class CaptionSideAttribute : AttributeBase
    {
        public const int Inherit = 0;
        public const int Before = 1;
        public const int After = 2;
        public const int Start = 3;
        public const int End = 4;
        public const int Top = 5;
        public const int Bottom = 6;
        public const int Left = 7;
        public const int Right = 8;

        /// <summary>
        /// The numbers run from 0 to 8 in the same order as the constants above, and the
        /// constructor's default is the entry for before, numbered 1.
        /// </summary>
        private readonly Collections.StringKeyDictionary<ValueAttribute> Keywords =
            PropertyDefinition.CreateKeywords(
                0, "inherit", 
                1, "before", 
                2, "after", 
                3, "start", 
                4, "end",
                5, "top", 
                6, "bottom", 
                7, "left", 
                8, "right"
                );

        internal CaptionSideAttribute( Tag tag, Tag ownerTag ) : base( tag, ownerTag ) 
		{
			DefaultValue = Keywords["before"];
			IsInherited = true;
		}

        public override void Parse(ParseContext value, FormatState state, System.Xml.IXmlLineInfo lineInfo, ParseCallback callback)
        {
            // No numeric or length form is tried, so anything outside the table goes straight to
            // ReportInvalidValue.
            if (!TryReadKeyword(value, state, Keywords))
            {
                ReportInvalidValue(value, state, lineInfo, callback);
            }
        }
    }
}
