/*
 * Parsers for two math layout attributes, a font style and an alignment, both built on the CSS
 * attribute parser. Each keeps a keyword map whose numbers start at 1 and match its public
 * constants. Parse accepts a value only as one of those keywords and reports anything else as
 * invalid. They supply their fallback through an overridden DefaultValue property rather than
 * setting an initial value in the constructor, and neither has an "inherit" keyword.
 */
using Dalronia.Collections;
using Dalronia.Xml.Attributes;

namespace Dalronia.Xml.Layout.MathAttributes {
	using AttributeValue = Dalronia.Xml.IAttribute;
    public class FontStyleAttribute : Dalronia.Xml.Css.Attributes.CssAttributeParser {
        public const int Normal = 1;
        public const int Bold = 2;
        public const int Italic = 3;
        public const int BoldItalic = 4;
        public const int DoubleStruck = 5;
        public const int BoldFraktur = 6;
        public const int Script = 7;
        public const int BoldScript = 8;
        public const int Fraktur = 9;
        public const int SansSerif = 10;
        public const int BoldSansSerif = 11;
        public const int SansSerifItalic = 12;
        public const int SansSerifBoldItalic = 13;
        public const int Monospace = 14;

        /// <summary>
        /// Numbering starts at 1, so for example "bold-fraktur" maps to 6 = BoldFraktur and
        /// "monospace" to 14 = Monospace.
        /// </summary>
        private readonly StringKeyDictionary<AttributeValue>
        values =
                AttributeFactory.
                CreateAttributeMap(1,
                        "normal", 2,
                        "bold", 3,
                        "italic", 4,
                        "bold-italic", 5,
                        "double-struck", 6,
                        "bold-fraktur", 7,
                        "script", 8,
                        "bold-script", 9,
                        "fraktur", 10,
                        "sans-serif", 11,
                        "bold-sans-serif", 12,
                        "sans-serif-italic", 13,
                        "sans-serif-bold-italic", 14,
                        "monospace");

        internal FontStyleAttribute(Tag tag, Tag parentTag)
          : base(tag, parentTag) {
        }

        public override void Parse(ParseContext context, IXmlNode node, System.Xml.IXmlLineInfo lineInfo, XmlTree settings) {
            if (!TryReadKeyword(context, node, values)) {
                ReportInvalidValue(context, node, lineInfo, settings);
            }
        }

        /// <summary>
        /// Looks up the map on each get and returns the "normal" entry, numbered 1 = Normal.
        /// </summary>
        protected override AttributeValue DefaultValue {
            get {
                return values["normal"];
            }
        }
    }

    public class AlignmentAttribute : Dalronia.Xml.Css.Attributes.CssAttributeParser {
        public const int Center = 1;
        public const int Left = 2;
        public const int Right = 3;

        private readonly StringKeyDictionary<AttributeValue>
        values =
                AttributeFactory.
                CreateAttributeMap(1,
                        "center", 2,
                        "left", 3,
                        "right");

        /// <summary>
        /// This constructor is public, whereas FontStyleAttribute's constructor is internal.
        /// </summary>
        public AlignmentAttribute(Tag tag, Tag parentTag)
          : base(tag, parentTag) {
        }

        public override void Parse(ParseContext context, IXmlNode node, System.Xml.IXmlLineInfo lineInfo, XmlTree settings) {
            if (!TryReadKeyword(context, node, values)) {
                ReportInvalidValue(context, node, lineInfo, settings);
            }
        }

        /// <summary>
        /// The fallback is "center", the entry numbered 1 = Center.
        /// </summary>
        protected override AttributeValue DefaultValue {
            get { return values["center"]; }
        }
    }
}
