/*
 * Parses font-stretch as one of twelve keywords, mapped to codes 0 to 11. A successful read sets a
 * flag bit on the element through ApplyFlags. Unknown text is reported as invalid and the flag is
 * left unchanged.
 */
using Dalronia.Xml.Attributes;

namespace Dalronia.Xml.Css.Attributes
{
	using AttributeValue = Dalronia.Xml.IAttribute;
	using ErrorHandler = Dalronia.Xml.XmlTree;
	using ElementNode = Dalronia.Xml.IXmlNode;
	using AttributeName = Dalronia.Xml.AttributeFactory;
    // Defines how wide or narrow the glyphs of a font are.
    public class FontStretch : Dalronia.Xml.Css.Attributes.CssAttributeParser
    {
        /// <summary>
        /// Each constant equals the code mapped to its keyword below; from UltraCondensed (4) to
        /// UltraExpanded (11) the codes rise from narrowest to widest, while Wider and Narrower
        /// come before that range.
        /// </summary>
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

        // A set of values that identifies an attribute value.
        private readonly Dalronia.Collections.StringKeyDictionary<AttributeValue> values = AttributeFactory.CreateAttributeMap(
            0, "inherit",
            1, "normal",
            2, "wider",
            3, "narrower",
            4, "ultra-condensed",
            5, "extra-condensed",
            6, "condensed",
            7, "semi-condensed",
            8, "semi-expanded",
            9, "expanded",
            10, "extra-expanded",
            11, "ultra-expanded");

        public FontStretch(Tag primaryTag, Tag secondaryTag)
            : base(primaryTag, secondaryTag)
        { }

        // Read the font-stretch attribute.
        public override void Parse(ParseContext context, ElementNode node, System.Xml.IXmlLineInfo lineInfo, ErrorHandler errorHandler)
        {
            // Try to read as a value.
            if (!TryReadKeyword(context, node, values))
            {
                // An unmatched keyword is reported, and the return below skips ApplyFlags.
                ReportInvalidValue(context, node, lineInfo, errorHandler);
                return;
            }
            // The flag is applied only after a keyword has been read successfully.
            ApplyFlags(node);
        }

        public override void ApplyFlags(ElementNode node)
        {
            // The bitwise OR sets the bit with value 4 and leaves every other bit as it was, so
            // calling this more than once has the same effect as calling it once.
            node.Flags |= 4;
        }
	}
}
