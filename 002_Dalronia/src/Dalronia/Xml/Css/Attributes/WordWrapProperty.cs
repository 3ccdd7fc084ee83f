/*
 * Accepts normal, break-word or inherit for word wrapping and reports any other text as invalid. A
 * match sets no Depth bits, and the base class supplies the default.
 */
namespace Dalronia.Xml.Css.Attributes
{
	using ParseInput = Dalronia.Xml.ParseContext;
	using PropertyName = Dalronia.Xml.AttributeFactory;
    internal class WordWrapProperty : CssAttributeParser
    {
        private readonly Dalronia.Collections.StringKeyDictionary<IAttribute> keywords = AttributeFactory.CreateAttributeMap(
            Inherit, "inherit",
            Normal, "normal",
            BreakWord, "break-word");

        public const int Inherit = 0;
        public const int Normal = 1;
        public const int BreakWord = 2;

        internal WordWrapProperty(Tag tag, Tag alternateTag)
            : base(tag, alternateTag) { }

        public override void Parse(ParseInput text, IXmlNode node, System.Xml.IXmlLineInfo lineInfo, XmlTree tree)
        {
            // Matching is by keyword only, with no length or raw-text fallback.
            if (!TryReadKeyword(text, node, keywords))
            {
                ReportInvalidValue(text, node, lineInfo, tree);
                return;
            }
        }
    }
}
