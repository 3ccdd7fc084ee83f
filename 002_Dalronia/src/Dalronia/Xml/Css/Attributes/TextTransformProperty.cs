/*
 * Accepts capitalize, uppercase, lowercase, none or inherit, supplies none as the default value,
 * and marks the property as inherited. A successful parse ORs 4 into the node's Depth; other text
 * is reported as invalid without touching Depth.
 */
namespace Dalronia.Xml.Css.Attributes
{
	using ParseInput = Dalronia.Xml.ParseContext;
	using PropertyName = Dalronia.Xml.AttributeFactory;
    // per CSS1:
    // [ capitalize | uppercase | lowercase | none ]
    internal class TextTransformProperty : CssAttributeParser
    {
        public const int Inherit = 0;
        public const int Capitalize = 1;
        public const int Uppercase = 2;
        public const int Lowercase = 3;
        public const int None = 4;

        /// <summary>
        /// Set from the table's none entry in the constructor, after the field initializer has
        /// filled the table.
        /// </summary>
        private readonly IAttribute defaultValue;

        private readonly Dalronia.Collections.StringKeyDictionary<IAttribute> keywords = AttributeFactory.CreateAttributeMap(
            Inherit, "inherit",
            Capitalize, "capitalize",
            Uppercase, "uppercase",
            Lowercase, "lowercase",
            None, "none"
            );

        public TextTransformProperty(Tag tag, Tag alternateTag)
            : base(tag, alternateTag) { defaultValue = keywords["none"]; }

        public override bool Inherited
        {
            get
            {
                return true;
            }
        }

        protected override IAttribute DefaultValue
        {
            get { return defaultValue; }
        }

        public override void Parse(ParseInput text, IXmlNode node, System.Xml.IXmlLineInfo lineInfo, XmlTree tree)
        {
            if (!TryReadKeyword(text, node, keywords))
            {
                ReportInvalidValue(text, node, lineInfo, tree);
                return;
            }
            // Reached only after a keyword matched. The float and font parsers use the same Depth
            // value 4.
            ApplyFlags(node);
        }

        public override void ApplyFlags(IXmlNode node)
        {
            node.Depth |= 4;
        }
    }
}
