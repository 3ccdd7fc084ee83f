/*
 * Accepts the direction keywords inherit, ltr and rtl and reports anything else as invalid. The
 * property is marked as inherited.
 */
namespace Dalronia.Xml.Css.Attributes
{
	using ParseInput = Dalronia.Xml.ParseContext;
	using PropertyName = Dalronia.Xml.AttributeFactory;
    internal class DirectionProperty : CssAttributeParser
    {
        /// <summary>
        /// The map can refer to the constants declared below it because const fields are fixed at
        /// compile time.
        /// </summary>
        private readonly Dalronia.Collections.StringKeyDictionary<IAttribute>
            keywords = AttributeFactory.CreateAttributeMap(
            Inherit, "inherit",
            Ltr, "ltr",
            Rtl, "rtl");

        public const int Inherit = 0;
        public const int Ltr = 1;
        public const int Rtl = 2;

        public DirectionProperty(Tag tag, Tag alternateTag)
            : base(tag, alternateTag) { }

        public override bool Inherited
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Unlike several sibling parsers, a successful read here sets no Depth bits on the node.
        /// </summary>
        public override void Parse(ParseInput text, IXmlNode node, System.Xml.IXmlLineInfo lineInfo, XmlTree tree)
        {

            if (!TryReadKeyword(text, node, keywords))
                ReportInvalidValue(text, node, lineInfo, tree);
        }
    }
}
