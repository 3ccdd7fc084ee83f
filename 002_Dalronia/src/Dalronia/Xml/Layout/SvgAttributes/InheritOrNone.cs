/*
 * An SVG style attribute that accepts either a URI or data reference, or one of the keywords
 * "inherit" and "none". Its default is the attribute stored under "none" in its keyword map.
 */
using Dalronia.Xml.Svg;

namespace Dalronia.Xml.Layout.SvgAttributes {
	using StyleKey = Dalronia.Xml.AttributeFactory;
	using Collections = Dalronia.Collections;
	using AttributeValue = Dalronia.Xml.IAttribute;
	using ParseSettings = Dalronia.Xml.XmlTree;
	using ElementNode = Dalronia.Xml.IXmlNode;
    internal class InheritOrNone : StyleAttributeBase {
        public const int Inherit = 0;
        public const int None = 1;

        private readonly Collections.StringKeyDictionary<AttributeValue> map =
            StyleKey.CreateAttributeMapFromPairs(Inherit, "inherit", None, "none");

        #region .Ctor

        internal InheritOrNone(Tag name, Tag @namespace) : base(name, @namespace) {
        }

        #endregion

        /// <summary>
        /// The default is the same map entry that an explicit "none" yields.
        /// </summary>
        protected override AttributeValue DefaultValue => map["none"];

        public override void Parse(ParseContext position, ElementNode styleMap, System.Xml.IXmlLineInfo xmlLineInfo, ParseSettings warnings) {
            // A reference is tried first, and the keyword map only when that fails. An error is
            // reported only when neither succeeds.
            if (!TryReadUriOrData(position, styleMap) && !TryReadKeyword(position, styleMap, map)) {
                ParseError(position, styleMap, xmlLineInfo, warnings);
            }
        }
    }
}
