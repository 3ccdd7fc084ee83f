/*
 * Accepts inherit plus the text-justify keywords listed above and reports any other text as
 * invalid. A match sets no Depth bits, and no default value is supplied.
 */
namespace Dalronia.Xml.Css.Attributes
{
	using ParseInput = Dalronia.Xml.ParseContext;
	using PropertyName = Dalronia.Xml.AttributeFactory;
    // auto
    //| inter - word
    //| newspaper
    //| inter - ideograph
    //| distribute
    //| inter - cluster
    //| kashida
    internal class TextJustifyProperty : CssAttributeParser
    {
        /// <summary>
        /// The map lists inter-word before newspaper, matching their values 2 and 3, while the
        /// constants below are declared in the other order. Only the values matter to the lookup.
        /// </summary>
        private readonly Dalronia.Collections.StringKeyDictionary<IAttribute> keywords = AttributeFactory.CreateAttributeMap(
            Inherit, "inherit",
            Auto, "auto",
            InterWord, "inter-word",
            Newspaper, "newspaper",
            InterIdeograph, "inter-ideograph",
            Distribute, "distribute",
            InterCluster, "inter-cluster",
            Kashida, "kashida"
            );
        public const int Inherit = 0;
        public const int Auto = 1;
        /// <summary>
        /// Values 0 to 7 are each used once, so each keyword stays distinct despite the declaration
        /// order.
        /// </summary>
        public const int Newspaper = 3;
        public const int InterWord = 2;
        public const int InterIdeograph = 4;
        public const int Distribute = 5;
        public const int InterCluster = 6;
        public const int Kashida = 7;

        internal TextJustifyProperty(Tag tag, Tag alternateTag)
            : base(tag, alternateTag) { }

        public override void Parse(ParseInput text, IXmlNode node, System.Xml.IXmlLineInfo lineInfo, XmlTree tree)
        {
            if (!TryReadKeyword(text, node, keywords))
                ReportInvalidValue(text, node, lineInfo, tree);
        }
    }
}
