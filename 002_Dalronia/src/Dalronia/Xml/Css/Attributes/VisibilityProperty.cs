/*
 * Accepts show, hide or inherit as the visibility value and reports anything else as invalid. No
 * Depth bits, default value or inherited flag are set here, so those come from the base class.
 */
namespace Dalronia.Xml.Css.Attributes
{
	using ParseInput = Dalronia.Xml.ParseContext;
	using PropertyName = Dalronia.Xml.AttributeFactory;
    internal class VisibilityProperty : CssAttributeParser
    {
        private readonly Dalronia.Collections.StringKeyDictionary<IAttribute>
            keywords = AttributeFactory.CreateAttributeMap(
            Inherit, "inherit",
            Show, "show",
            Hide, "hide"
            );

        public const int Inherit = 0;
        public const int Show = 1;
        public const int Hide = 2;

        public VisibilityProperty(Tag tag, Tag alternateTag)
            : base(tag, alternateTag)
        { }

        public override void Parse(ParseInput text, IXmlNode node, System.Xml.IXmlLineInfo lineInfo, XmlTree tree)
        {
            if (!TryReadKeyword(text, node, keywords))
            {
                // Nothing follows the check, so this return ends the method just as falling
                // through would.
                ReportInvalidValue(text, node, lineInfo, tree);
                return;
            }
        }
    }
}
