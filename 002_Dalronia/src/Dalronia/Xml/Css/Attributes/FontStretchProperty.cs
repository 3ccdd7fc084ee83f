/*
 * Accepts one of the twelve font-stretch keywords and nothing else. A match ORs 4 into the node's
 * Depth; any other text, numbers included, is reported as invalid without touching Depth.
 */
namespace Dalronia.Xml.Css.Attributes
{
	using ParseInput = Dalronia.Xml.ParseContext;
	using PropertyName = Dalronia.Xml.AttributeFactory;
    internal class FontStretchProperty : CssAttributeParser
    {
        // per CSS2.1
        // font-stretch normal | wider | narrower | ultra-condensed | 
        // extra-condensed | condensed | semi-condensed | semi-expanded | 
        // expanded | extra-expanded | ultra-expanded | inherit
        public const int Inherit = 0;
        public const int Normal = 1;
        public const int Wider = 2;
        public const int Narrower = 3;
        public const int UltraCondensed = 4;
        public const int ExtraCondensed = 5;
        public const int Condensed = 6;
        public const int SemiCondensed = 7;
        public const int SemiExpanded = 8;
        public const int Expanded = 9;
        public const int ExtraExpanded = 10;
        public const int UltraExpanded = 11;

        /// <summary>
        /// Each keyword maps to the constant of the same name, values 0 to 11 without gaps. A new
        /// keyword needs both a constant and an entry here.
        /// </summary>
        private readonly Dalronia.Collections.StringKeyDictionary<IAttribute> keywords = AttributeFactory.CreateAttributeMap(
            Inherit, "inherit",
            Normal, "normal",
            Wider, "wider",
            Narrower, "narrower",
            UltraCondensed, "ultra-condensed",
            ExtraCondensed, "extra-condensed",
            Condensed, "condensed",
            SemiCondensed, "semi-condensed",
            SemiExpanded, "semi-expanded",
            Expanded, "expanded",
            ExtraExpanded, "extra-expanded",
            UltraExpanded, "ultra-expanded"
            );

        /// <summary>
        /// Inherited is not overridden here, unlike the font-size and font-variant parsers, so the
        /// base class decides it.
        /// </summary>
        public FontStretchProperty(Tag tag, Tag alternateTag)
            : base(tag, alternateTag)
        { }

        /// <summary>
        /// Only keywords are tried, with no numeric fallback as in the font-size parser.
        /// </summary>
        public override void Parse(ParseInput text, IXmlNode node, System.Xml.IXmlLineInfo lineInfo, XmlTree tree)
        {
            if (!TryReadKeyword(text, node, keywords))
            {
                ReportInvalidValue(text, node, lineInfo, tree);
                return;
            }

            ApplyFlags(node);
        }

        public override void ApplyFlags(IXmlNode node)
        {
            node.Depth |= 4;
        }
    }
}
