/*
 * Accepts the page-break-before keywords inherit, auto, always, avoid, left and right, and
 * supplies auto as the default value. A successful parse ORs 32 into the node's Depth. Any other
 * text is reported as invalid and leaves Depth unchanged.
 */
namespace Dalronia.Xml.Css.Attributes
{
	using ParseInput = Dalronia.Xml.ParseContext;
	using PropertyName = Dalronia.Xml.AttributeFactory;
    internal class PageBreakBeforeProperty : CssAttributeParser
    {
        public const int Inherit = 0;
        public const int Auto = 1;
        public const int Always = 2;
        public const int Avoid = 3;
        public const int Left = 4;
        public const int Right = 5;

        private readonly Dalronia.Collections.StringKeyDictionary<IAttribute> keywords = AttributeFactory.CreateAttributeMap(
            Inherit, "inherit",
            Auto, "auto",
            Always, "always",
            Avoid, "avoid",
            Left, "left",
            Right, "right"
            );

        /// <summary>
        /// Set once in the constructor from the table entry for auto and returned by DefaultValue.
        /// </summary>
        private readonly IAttribute defaultValue;

        public PageBreakBeforeProperty(Tag tag, Tag alternateTag)
            : base(tag, alternateTag)
        {
            // The keyword field initializer has already run, so this lookup finds the auto entry.
            defaultValue = keywords["auto"];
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

            ApplyFlags(node);
        }

        public override void ApplyFlags(IXmlNode node)
        {
            // The page-break-inside parser ORs in the same value 32.
            node.Depth |= 32;
        }
    }
}
