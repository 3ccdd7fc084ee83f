/*
 * Handles a colour-valued CSS property. Parse stores a keyword, or a colour read with optional ICC
 * data, on the node. GetEffectiveValue resolves that stored value: it follows inherit along
 * NextSibling links, answers currentColor from the separate colour property, and falls back to
 * black.
 */
using System;
using Dalronia.Collections;
using Dalronia.Xml.Attributes;
using Dalronia.Xml.Styles;
using Dalronia.Drawing;
using Dalronia.Drawing.Colors;
namespace Dalronia.Xml.Css.Attributes
{
	using AttributeValue = Dalronia.Xml.IAttribute;
	using ErrorHandler = Dalronia.Xml.XmlTree;
    public class ColorValueAttribute : Dalronia.Xml.Css.Attributes.CssAttributeParser
    {
        public const int InheritType = 0;
        public const int CurrentColorType = 1;
        private readonly AttributeFactory colorAttribute;
        /// <summary>
        /// GetEffectiveValue tests the Type values of these entries, 0 and 1, to recognise inherit
        /// and currentColor.
        /// </summary>
        private readonly StringKeyDictionary<AttributeValue> keywords = AttributeFactory.CreateAttributeMap(InheritType, "inherit", CurrentColorType, "currentColor");
        public ColorValueAttribute(Tag tag, Tag ownerTag, AttributeFactory colorAttribute)
            : base(tag, ownerTag)
        {
            this.colorAttribute = colorAttribute;
        }
        protected override AttributeValue DefaultValue
        {
            // A new black colour attribute is built on every read.
            get { return new Dalronia.Xml.Attributes.ColorAttribute(CssColorTable.Colors["black"], "black"); }
        }
        public override AttributeValue GetEffectiveValue(IXmlNode node)
        {
            // Each pass checks one node, and an unset value inherits only if Inherited is true.
            // The loop ends at a concrete value, at a non-inheriting node or at the end of the
            // sibling chain; the last two cases return the default.
            do
            {
                AttributeValue attribute = node.Attributes.Get(this);
                bool inherit;
                if (attribute != null)
                {
                    // currentColor is answered from the colour property of the node being checked.
                    if (attribute.Type == InheritType)
                        inherit = true;
                    else if (attribute.Type == CurrentColorType)
                        return node.Attributes[colorAttribute];
                    else
                        return attribute;
                }
                else
                    inherit = Inherited;
                if (!inherit)
                    break;
                node = node.NextSibling;
            } while (node != null);
            return DefaultValue;
        }
        public override void Parse(ParseContext context, IXmlNode node, System.Xml.IXmlLineInfo lineInfo, ErrorHandler errors)
        {
            if (!TryReadKeyword(context, node, keywords))
            {
                // A colour read from position 0 is stored only if ReadColorWithIcc returns one and
                // SkipWhitespace then returns false. Otherwise ParseValue handles the text.
                int position = 0;
                AttributeValue color = ReadColorWithIcc(context, ref position, node);
                if (color != null && !context.SkipWhitespace(ref position))
                {
                    node.Attributes[this] = color;
                    return;
                }
                ParseValue(context, node, lineInfo, errors);
            }
        }
    }
}
