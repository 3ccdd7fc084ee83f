/*
 * Accepts a length or one of inherit, auto and none, trying the length first. When either succeeds
 * it ORs 4096 into the node's Depth; otherwise the value is reported as invalid and Depth is left
 * alone.
 */
namespace Dalronia.Xml.Css.Attributes
{
	using ParseInput = Dalronia.Xml.ParseContext;
	using PropertyName = Dalronia.Xml.AttributeFactory;
    internal class ResizeProperty : CssAttributeParser
    {
        private readonly Dalronia.Collections.StringKeyDictionary<IAttribute> keywords = AttributeFactory.CreateAttributeMap(
            Inherit, "inherit",
            Auto, "auto",
            None, "none");

        public const int Inherit = 0;
        public const int Auto = 1;
        public const int None = 2;

        public ResizeProperty(Tag tag, Tag alternateTag)
            : base(tag, alternateTag) { }

        public override void Parse(ParseInput text, IXmlNode node, System.Xml.IXmlLineInfo lineInfo, XmlTree tree)
        {
            // Because && short-circuits, the keyword table is consulted only when the length
            // reader fails.
            if (!TryReadLength(text, node) && !TryReadKeyword(text, node, keywords))
            {
                ReportInvalidValue(text, node, lineInfo, tree);
                return;
            }

            ApplyFlags(node);
        }

        public override void ApplyFlags(IXmlNode node)
        {
            node.Depth |= 4096;
        }
    }
}
