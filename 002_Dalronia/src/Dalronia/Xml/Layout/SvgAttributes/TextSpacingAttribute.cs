/*
 * Reads the SVG text spacing keyword into one of two integer codes: Parse passes the keyword map
 * to TryReadKeyword and reports the value as invalid when that call returns false.
 */
using System.Xml;
using Dalronia.Collections;
using Dalronia;
using Dalronia.Xml.Svg;

namespace Dalronia.Xml.Layout.SvgAttributes
{
	using KeywordValueAttribute = Dalronia.Xml.IAttribute;
	using StyleKey = Dalronia.Xml.AttributeFactory;
	using ParseSettings = Dalronia.Xml.XmlTree;
	using ElementNode = Dalronia.Xml.IXmlNode;
    /// <summary>
    /// Reads the spacing keyword; only "spacing" and "spacingAndGlyphs" are accepted.
    /// </summary>
    internal class TextSpacingAttribute : StyleAttributeBase
    {
        /// <summary>
        /// These constants equal the codes paired with the keywords in the map below, so the two
        /// must change together.
        /// </summary>
        public const int Spacing = 0x01;
        public const int SpacingAndGlyphs = 0x02;

        /// <summary>
        /// Pairs run code first, then keyword.
        /// </summary>
        readonly StringKeyDictionary<KeywordValueAttribute> values = StyleKey.CreateAttributeMapFromPairs
            (0x01, "spacing", 0x02, "spacingAndGlyphs");

        internal TextSpacingAttribute(Tag owner, Tag tag)
            : base(owner, tag)
        {
        }

        /// <summary>
        /// An absent value falls back to "spacing".
        /// </summary>
        protected override KeywordValueAttribute DefaultValue
        {
            get
            {
                // This key must match the map's spelling exactly.
                return values["spacing"];
            }
        }

        public override void Parse(ParseContext parseContext, ElementNode context, IXmlLineInfo lineInfo, ParseSettings settings)
        {
            // A false result from TryReadKeyword is the only case that reports an error.
            if (!TryReadKeyword(parseContext, context, values))
            {
                ReportInvalidValue(parseContext, context, lineInfo, settings);
                return;
            }
        }
    }
}
