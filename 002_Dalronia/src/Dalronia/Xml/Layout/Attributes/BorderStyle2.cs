/*
 * Parses a border style keyword into one of ten numbered values; the attribute starts as none and
 * is marked inherited.
 */
using System.Xml;

namespace Dalronia.Xml.Layout.Attributes
{
    /*************************************************************/
    /* Values: */
    /*	 none | hidden | dotted | dashed | solid | double | groove | */
    /*	 ridge | inset | outset */
    /* Initial: none */
    public class BorderStyle2 : AttributeBase
    {
        /// <summary>
        /// Values start at 1, and there is no 0 value here, unlike the attributes next to it that
        /// map inherit to 0.
        /// </summary>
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
        /// Groove and Ridge are listed by their numbers 7 and 8, which are the same values as their
        /// constants.
        /// </summary>
        private readonly Dalronia.Collections.StringKeyDictionary<IAttribute> keywords =
            AttributeFactory.CreateAttributeMap(
            None, "none",
            Hidden, "hidden",
            Dotted, "dotted",
            Dashed, "dashed",
            Solid, "solid",
            Double, "double",
            7, "groove",
            8, "ridge",
            Inset, "inset",
            Outset, "outset");

        internal BorderStyle2(Tag parent, Tag element)
            : base(parent, element)
        {
            // Takes the initial value from the same map that Parse uses, under the "none" key.
            InitialValue = keywords["none"];
            Inherited = true;
        }


        public override void Parse(ParseContext baseUri, IXmlNode owner, IXmlLineInfo info, XmlTree parser)
        {
            // Any text outside the ten keywords is reported as invalid; this class calls no
            // ApplyFlags step for valid values.
            if (!TryReadKeyword(baseUri, owner, keywords))
                ReportInvalidValue(baseUri, owner, info, parser);
        }
    }
}
