/*
 * Parses a colour-slot keyword into a number. There are seventeen keywords covering accents,
 * backgrounds, dark, light, hyperlink, placeholder and text slots. Numbering is irregular:
 * "accent1" maps to 17, "accent2" through "tx2" run from 1 to 16, and no keyword gives 0. Short
 * forms are used, so "bg1" gives 6 and "phClr" gives 14.
 */
using Dalronia.Collections;
using Dalronia.Xml;

namespace Dalronia.Formatting.Attributes
{
	using ParseContext = Dalronia.Xml.ParseContext;
	using IXmlNode = Dalronia.Xml.IXmlNode;
	using XmlTree = Dalronia.Xml.XmlTree;
	using EnumAttributeBase = Dalronia.Xml.Css.Attributes.CssAttributeParser;
	using EnumValueAttribute = Dalronia.Xml.IAttribute;
    public class ThemeColor : EnumAttributeBase
    {
        public const int Accent1 = 17; // "accent1" 
        public const int Accent2 = 1; // "accent2" 
        public const int Accent3 = 2; // "accent3" 
        public const int Accent4 = 3; // "accent4" 
        public const int Accent5 = 4; // "accent5" 
        public const int Accent6 = 5; // "accent6" 
        public const int Background1 = 6; // "bg1" 
        public const int Background2 = 7; // "bg2" 
        public const int Dark1 = 8; // "dk1" 
        public const int Dark2 = 9; // "dk2" 
        public const int FollowedHyperlink = 10; // "folHlink" 
        public const int Hyperlink = 11; // "hlink" 
        public const int Light1 = 12; // "lt1" 
        public const int Light2 = 13; // "lt2" 
        public const int PlaceholderColor = 14; // "phClr" 
        public const int Text1 = 15; // "tx1" 
        public const int Text2 = 16; // "tx2" 

        /// <summary>
        /// Each pair must mirror its public constant. Because of the irregular numbering, code that
        /// loops from 0 or assumes accent1 is the first value will get the wrong slot.
        /// </summary>
        private readonly StringKeyDictionary<EnumValueAttribute> values
            = AttributeFactory.CreateAttributeMap(
                17, "accent1",
                1, "accent2",
                2, "accent3",
                3, "accent4",
                4, "accent5",
                5, "accent6",
                6, "bg1",
                7, "bg2",
                8, "dk1",
                9, "dk2",
                10, "folHlink",
                11, "hlink",
                12, "lt1",
                13, "lt2",
                14, "phClr",
                15, "tx1",
                16, "tx2");

        internal ThemeColor(Tag name, Tag ns) : base(name, ns)
        {
        }

        public override void Parse(ParseContext context, IXmlNode node,
            System.Xml.IXmlLineInfo lineInfo, XmlTree tree)
        {
            // An unknown keyword is passed to ReportInvalidValue. The caller still gets control
            // back and parsing goes on.
            if (!this.TryReadKeyword(context, node, values))
                this.ReportInvalidValue(context, node, lineInfo, tree);
        }
    }

}
