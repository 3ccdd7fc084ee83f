/*
 * Parses the math scope attribute by keyword lookup alone, mapping local to 1 and global to 2.
 * There is no number, inherit or default handling.
 */
using Dalronia.Xml.Css.Attributes;

namespace Dalronia.Xml.Layout.MathAttributes {
	using Collections = Dalronia.Collections;
	using AttributeValue = Dalronia.Xml.IAttribute;
	using CssValueParser = Dalronia.Xml.Css.Attributes.CssAttributeParser;
    /// <summary>
    /// Accepts only the keywords local or global; any other text is reported through ParseError.
    /// </summary>
    public class ScopeAttributeType : CssValueParser {
        public const int Local = 1;
        public const int Global = 2;

        private readonly Collections.StringKeyDictionary<AttributeValue> map =
            AttributeFactory.CreateAttributeMap(Local, "local", Global, "global");

        #region .Ctor

        /// <summary>
        /// The internal constructor only passes both tags to CssAttributeParser.
        /// </summary>
        internal ScopeAttributeType(Tag name, Tag @namespace) : base(name, @namespace) {
        }

        #endregion

        public override void Parse(ParseContext position, IXmlNode styleMap, System.Xml.IXmlLineInfo xmlLineInfo, XmlTree warnings) {
            if (!TryReadKeyword(position, styleMap, map)) {
                ParseError(position, styleMap, xmlLineInfo, warnings);
            }
        }
    }
}
