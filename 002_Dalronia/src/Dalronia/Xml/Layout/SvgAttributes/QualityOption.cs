/*
 * An SVG style attribute that takes one of three keywords, "auto", "optimizeQuality" and
 * "optimizeSpeed", which map to codes 1, 2 and 3. Any other input reports a parse error.
 */
using Dalronia.Xml.Svg;

namespace Dalronia.Xml.Layout.SvgAttributes {
	using StyleKey = Dalronia.Xml.AttributeFactory;
	using Collections = Dalronia.Collections;
	using AttributeValue = Dalronia.Xml.IAttribute;
	using ParseSettings = Dalronia.Xml.XmlTree;
	using ElementNode = Dalronia.Xml.IXmlNode;
    internal class QualityOption : StyleAttributeBase {
        public const int Auto = 1;
        public const int OptimizeQuality = 2;
        public const int OptimizeSpeed = 3;

        private readonly Collections.StringKeyDictionary<AttributeValue> map =
            StyleKey.CreateAttributeMapFromPairs(Auto, "auto", OptimizeQuality, "optimizeQuality", OptimizeSpeed, "optimizeSpeed");

        #region .Ctor

        internal QualityOption(Tag name, Tag @namespace) : base(name, @namespace) {
        }

        #endregion

        public override void Parse(ParseContext position, ElementNode styleMap, System.Xml.IXmlLineInfo xmlLineInfo, ParseSettings warnings) {
            // Keywords are matched only through the map, so spellings outside the three keys fail
            // here.
            if (!TryReadKeyword(position, styleMap, map)) {
                ParseError(position, styleMap, xmlLineInfo, warnings);
            }
        }
    }
}
