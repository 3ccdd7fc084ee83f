/*
 * Accepts the keywords inherit and none or, failing those, a plain number. On success it ORs 4
 * into the node's Depth; on failure it reports the value and leaves Depth alone.
 */
namespace Dalronia.Xml.Css.Attributes
{
	using ParseInput = Dalronia.Xml.ParseContext;
	using PropertyName = Dalronia.Xml.AttributeFactory;
    internal class FloatProperty : CssAttributeParser
    {
        public const int Inherit = 0;
        public const int None = 1;

        private readonly Dalronia.Collections.StringKeyDictionary<IAttribute>
            keywords = AttributeFactory.CreateAttributeMap(
            Inherit, "inherit",
            None, "none"
            );

        public FloatProperty(Tag tag, Tag alternateTag)
            : base(tag, alternateTag) { }

        public override void Parse(ParseInput text, IXmlNode node, System.Xml.IXmlLineInfo lineInfo, XmlTree tree)
        {
            // The number reader is tried only after the keyword lookup fails, because &&
            // short-circuits.
            if (!TryReadKeyword(text, node, keywords) && !TryReadNumberOnly(text, node))
            {
                ReportInvalidValue(text, node, lineInfo, tree);
                return;
            }

            ApplyFlags(node);
        }
        public override void ApplyFlags(IXmlNode node)
        {
            // The font-size, font-stretch, font-variant and text-transform parsers OR in the same
            // value 4.
            node.Depth |= 4;
        }
    }
}
