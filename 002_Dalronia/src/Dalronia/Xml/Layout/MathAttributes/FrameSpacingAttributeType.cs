/*
 * Parses a value made of exactly two items, each either a length or the keyword "namedspace",
 * which maps to code NamedSpace. The default is the pair 0.4em and 0.5em. A parsed pair is stored
 * on the style node only when both items are read and the trailing check passes. Any failure
 * reports a parse error and leaves the node unchanged.
 */
using Dalronia.Xml.Attributes;
using Dalronia.Xml.Css.Attributes;

namespace Dalronia.Xml.Layout.MathAttributes {
	using LengthValue = Dalronia.Xml.Attributes.NumberAttribute;
	using Collections = Dalronia.Collections;
	using AttributeValue = Dalronia.Xml.IAttribute;
	using CssValueParser = Dalronia.Xml.Css.Attributes.CssAttributeParser;
    public class FrameSpacingAttributeType : CssValueParser {
        public const int NamedSpace = 1;

        private readonly ListAttribute defaultValue;

        private readonly Collections.StringKeyDictionary<AttributeValue> map =
            AttributeFactory.CreateAttributeMap(NamedSpace, "namedspace");

        #region .Ctor

        internal FrameSpacingAttributeType(Tag name, Tag @namespace) : base(name, @namespace) {
            defaultValue = new ListAttribute(2);
            defaultValue.Items.Add(new LengthValue(0.4, AttributeKind.Em));
            defaultValue.Items.Add(new LengthValue(0.5, AttributeKind.Em));
        }

        #endregion

        public override void Parse(ParseContext position, IXmlNode styleMap, System.Xml.IXmlLineInfo xmlLineInfo, XmlTree warnings) {
            var index = 0;
            var newValue = new ListAttribute(2);

            // One index is shared by all reads, so each item starts where the previous one
            // stopped.
            for (var i = 0; i < 2; i++) {
                var measure = ReadLength(position, ref index);

                AttributeValue each = measure;

                if (measure == null) {
                    // The keyword is tried only after a length fails to read at the same position.
                    each = ReadKeyedValue(position, ref index, styleMap, map);
                    if (each == null) {
                        ParseError(position, styleMap, xmlLineInfo, warnings);
                        return;
                    }
                }

                newValue.Items.Add(each);
            }

            // When SkipWhitespace returns true for the remaining input, the pair is rejected and
            // not stored.
            if (position.SkipWhitespace(ref index)) {
                ParseError(position, styleMap, xmlLineInfo, warnings);
            } else {
                styleMap.Attributes[this] = newValue;
            }
        }

        protected override AttributeValue DefaultValue => defaultValue;
    }
}
