/*
 * Parses a two-keyword math layout attribute through the CssAttributeParser base. Parse looks the
 * text up in a two-entry keyword map and calls ParseError when the lookup fails, and DefaultValue
 * returns the map's "false" entry.
 */
using Dalronia.Xml.Css.Attributes;

namespace Dalronia.Xml.Layout.MathAttributes {
	using Collections = Dalronia.Collections;
	using AttributeValue = Dalronia.Xml.IAttribute;
	using CssValueParser = Dalronia.Xml.Css.Attributes.CssAttributeParser;
    /// <summary>
    /// Accepts only the keywords false or true; with no value set, false is used.
    /// </summary>
    public class ChoiceAttributeType : CssValueParser {
        /// <summary>
        /// Codes start at 1, so no keyword maps to 0.
        /// </summary>
        public const int False = 1;
        public const int True = 2;

        private readonly Collections.StringKeyDictionary<AttributeValue> map =
            AttributeFactory.CreateAttributeMap(False, "false", True, "true");

        #region .Ctor

        /// <summary>
        /// The constructor is internal and sets nothing beyond the two tags.
        /// </summary>
        internal ChoiceAttributeType(Tag name, Tag @namespace) : base(name, @namespace) {
        }

        #endregion

        public override void Parse(ParseContext position, IXmlNode styleMap, System.Xml.IXmlLineInfo xmlLineInfo, XmlTree warnings) {
            if (!TryReadKeyword(position, styleMap, map)) {
                ParseError(position, styleMap, xmlLineInfo, warnings);
            }
        }

        /// <summary>
        /// The default is looked up by keyword text on every read and gives code 1.
        /// </summary>
        protected override AttributeValue DefaultValue => map["false"];
    }
}
