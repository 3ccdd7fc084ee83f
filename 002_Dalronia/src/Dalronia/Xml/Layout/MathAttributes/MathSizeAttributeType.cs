/*
 * Parses the math size attribute by trying a number before the three keywords, which are coded 1
 * to 3. ParseError is called when neither reader succeeds.
 */
using Dalronia.Xml.Css.Attributes;

namespace Dalronia.Xml.Layout.MathAttributes {
	using Collections = Dalronia.Collections;
	using AttributeValue = Dalronia.Xml.IAttribute;
	using CssValueParser = Dalronia.Xml.Css.Attributes.CssAttributeParser;
    /// <summary>
    /// A number is tried before the keywords small, normal and big, so numeric text never reaches
    /// the keyword map.
    /// </summary>
    public class MathSizeAttributeType : CssValueParser {
        public const int Small = 1;
        public const int Normal = 2;
        public const int Big = 3;

        private readonly Collections.StringKeyDictionary<AttributeValue> map =
            AttributeFactory.CreateAttributeMap(Small, "small", Normal, "normal", Big, "big");

        #region .Ctor

        /// <summary>
        /// This constructor is public, unlike those of the other two math types, and no
        /// DefaultValue override is given.
        /// </summary>
        public MathSizeAttributeType(Tag name, Tag @namespace) : base(name, @namespace) {
        }

        #endregion

        public override void Parse(ParseContext position, IXmlNode styleMap, System.Xml.IXmlLineInfo xmlLineInfo, XmlTree warnings) {
            // For "2", TryReadNumber succeeds and the map is never consulted; for "big" the number
            // read fails and the keyword gives code 3.
            if (!TryReadNumber(position, styleMap) && !TryReadKeyword(position, styleMap, map)) {
                ParseError(position, styleMap, xmlLineInfo, warnings);
            }
        }
    }
}
