/*
 * Parses two SVG style attributes, each with a keyword map built by the factory from alternating
 * number and name pairs. Parse tries the accepted forms in turn and reports an invalid value when
 * none matches. One parser also accepts plain numbers and supplies a zero default; the other
 * accepts only its four keywords and declares no default here.
 */
namespace Dalronia.Xml.Layout.SvgAttributes {
	using StyleKey = Dalronia.Xml.AttributeFactory;
	using AttributeValue = Dalronia.Xml.IAttribute;
	using ParseSettings = Dalronia.Xml.XmlTree;
	using ElementNode = Dalronia.Xml.IXmlNode;
    using Dalronia.Xml.Svg;

    /// <summary>
    /// Takes either a number or the keyword auto; the default is a length of zero.
    /// </summary>
    internal class AutoKeywordAttribute
      : StyleAttributeBase {
        public const int Auto = 1;
        /// <summary>
        /// One NumberAttribute of 0.0 is created per parser, and the same object is returned on
        /// each DefaultValue read.
        /// </summary>
        private Dalronia.Xml.Attributes.NumberAttribute defaultValue = new Dalronia.Xml.Attributes.NumberAttribute(0.0);
        /// <summary>
        /// A single pair, so "auto" maps to 1, matching the Auto constant.
        /// </summary>
        private readonly Dalronia.Collections.StringKeyDictionary<AttributeValue>
        values = StyleKey.
                CreateAttributeMap(1, "auto");

        internal AutoKeywordAttribute(Tag tag, Tag parentTag)
          : base(tag, parentTag) {
        }

        protected override AttributeValue DefaultValue {
            get { return defaultValue; }
        }

        public override void Parse(ParseContext context, ElementNode node, System.Xml.IXmlLineInfo lineInfo, ParseSettings settings) {
            // The number is tried first, and only if that fails is the keyword looked up.
            if (!TryReadNumber(context, node)
              && !TryReadKeyword(context, node, values)) {
                // Reached only when the text is neither a number nor the key "auto".
                ReportInvalidValue(context, node, lineInfo, settings);
            }
        }
    }

    /// <summary>
    /// Keyword-only attribute; numeric values are reported as invalid.
    /// </summary>
    internal class TextRenderingAttribute
      : StyleAttributeBase {
        public const int Inherit = 0;
        public const int Auto = 1;
        public const int OptimizeSpeed = 2;
        public const int OptimizeQuality = 3;

        /// <summary>
        /// Pairs run number then name, so "inherit" maps to 0 for Inherit, through
        /// "optimizeQuality" mapping to 3 for OptimizeQuality.
        /// </summary>
        private readonly Dalronia.Collections.StringKeyDictionary<AttributeValue>
        values = StyleKey.
                CreateAttributeMap(0, "inherit", 1, "auto",
                        2, "optimizeSpeed", 3, "optimizeQuality");

        internal TextRenderingAttribute(Tag tag, Tag parentTag)
          : base(tag, parentTag) {
        }

        public override void Parse(ParseContext context, ElementNode node, System.Xml.IXmlLineInfo lineInfo, ParseSettings settings) {
            if (!TryReadKeyword(context, node, values)) {
                ReportInvalidValue(context, node, lineInfo, settings);
            }
        }
    }

}
