/*
 * Parses an attribute value that is either a number or one of the keywords in its own keyword map,
 * reporting an invalid value only when both readings fail.
 */
using Dalronia.Collections;
using Dalronia.Xml.Css.Attributes;
using System.Xml;

namespace Dalronia.Xml.Layout.MathAttributes {
	using StyleAttribute = Dalronia.Xml.IAttribute;
	using CssValueParser = Dalronia.Xml.Css.Attributes.CssAttributeParser;
    public class NamespacedAttributeParser : CssValueParser {
        public const int ArgumentCount = 1;
        private readonly StringKeyDictionary<StyleAttribute> namedValues = AttributeFactory.CreateAttributeMap(1, "namedspace");

        internal NamespacedAttributeParser(Tag tag, Tag alternateTag): base(tag, alternateTag) {
        }

        public override void Parse(ParseContext context, IXmlNode node, IXmlLineInfo lineInfo, XmlTree tree)
        {
            // The number is tried first, so the keyword map is consulted only for non-numeric
            // text.
            if (TryReadNumber(context, node) == false && TryReadKeyword(context, node, namedValues) == false)
                ReportInvalidValue(context, node, lineInfo, tree);
        }
    }
}
