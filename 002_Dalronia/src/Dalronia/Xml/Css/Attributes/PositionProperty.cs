/*
 * Accepts the positioning keywords inherit, static, relative, absolute and fixed, and supplies
 * static as the default value. A successful parse ORs 64 into the node's Depth; other text is
 * reported as invalid.
 */
namespace Dalronia.Xml.Css.Attributes
{
	using ParseInput = Dalronia.Xml.ParseContext;
	using PropertyName = Dalronia.Xml.AttributeFactory;
    // per CSS2.1
    // static | relative | absolute | fixed | inherit
    internal class PositionProperty : CssAttributeParser
    {
        public const int Inherit = 0;
        public const int Static = 1;
        public const int Relative = 2;
        public const int Absolute = 3;
        public const int Fixed = 4;

        /// <summary>
        /// Holds the table's static entry, taken in the constructor after the field initializer has
        /// filled the table.
        /// </summary>
        private readonly IAttribute defaultValue;

        private readonly Dalronia.Collections.StringKeyDictionary<IAttribute>
            keywords = AttributeFactory.CreateAttributeMap(
            Inherit, "inherit",
            Static, "static",
            Relative, "relative",
            Absolute, "absolute",
            Fixed, "fixed"
            );

        public PositionProperty(Tag tag, Tag alternateTag)
            : base(tag, alternateTag) { defaultValue = keywords["static"]; }

        public override void Parse(ParseInput text, IXmlNode node, System.Xml.IXmlLineInfo lineInfo, XmlTree tree)
        {
            if (!TryReadKeyword(text, node, keywords))
            {
                ReportInvalidValue(text, node, lineInfo, tree);
                return;
            }
            ApplyFlags(node);
        }

        public override void ApplyFlags(IXmlNode node)
        {
            node.Depth |= 64;
        }

        /// <summary>
        /// Returns the same attribute object on every call rather than building a new one.
        /// </summary>
        protected override IAttribute DefaultValue
        {
            get { return defaultValue; }
        }
    }
}
