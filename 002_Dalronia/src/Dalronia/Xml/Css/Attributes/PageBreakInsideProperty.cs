/*
 * Accepts inherit, auto or avoid for page-break-inside and ORs 32 into the node's Depth when one
 * matches. No DefaultValue override is given, so the base class supplies it.
 */
namespace Dalronia.Xml.Css.Attributes
{
	using ParseInput = Dalronia.Xml.ParseContext;
	using PropertyName = Dalronia.Xml.AttributeFactory;
    internal class PageBreakInsideProperty : CssAttributeParser
    {
        public const int Inherit = 0;
        public const int Auto = 1;
        public const int Avoid = 2;
        private readonly Dalronia.Collections.StringKeyDictionary<IAttribute> keywords = AttributeFactory.CreateAttributeMap(
            Inherit, "inherit",
            Auto, "auto",
            Avoid, "avoid"
            );

        public PageBreakInsideProperty(Tag tag, Tag alternateTag)
            : base(tag, alternateTag) { }

        public override void Parse(ParseInput text, IXmlNode node, System.Xml.IXmlLineInfo lineInfo, XmlTree tree)
        {
            if (!TryReadKeyword(text, node, keywords))
            {
                ReportInvalidValue(text, node, lineInfo, tree);
                return;
            }
            ApplyFlags(node);
        }

        /// <summary>
        /// This is the same value as in the page-break-before parser, so this bit alone cannot tell
        /// the two properties apart.
        /// </summary>
        public override void ApplyFlags(IXmlNode node) { node.Depth |= 32; }
    }
}
