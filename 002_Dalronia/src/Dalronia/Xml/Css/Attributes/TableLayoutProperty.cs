/*
 * Accepts inherit, auto or fixed for table layout and supplies auto as the default value. A
 * successful parse sets no Depth bits, and any other text is reported as invalid.
 */
namespace Dalronia.Xml.Css.Attributes
{
	using ParseInput = Dalronia.Xml.ParseContext;
	using PropertyName = Dalronia.Xml.AttributeFactory;
    // per CSS2.1
    // <table-layout> = auto | fixed | inherit 

    internal class TableLayoutProperty : CssAttributeParser
    {
        public const int Inherit = 0;
        public const int Auto = 1;
        public const int Fixed = 2;

        /// <summary>
        /// Taken from the table's auto entry in the constructor. The table is already filled
        /// because field initializers run before the constructor body.
        /// </summary>
        private readonly IAttribute defaultValue;

        private readonly Dalronia.Collections.StringKeyDictionary<IAttribute> keywords = AttributeFactory.CreateAttributeMap(
            Inherit, "inherit",
            Auto, "auto",
            Fixed, "fixed"
            );

        public TableLayoutProperty(Tag tag, Tag alternateTag)
            : base(tag, alternateTag) { defaultValue = keywords["auto"]; }

        public override void Parse(ParseInput text, IXmlNode node, System.Xml.IXmlLineInfo lineInfo, XmlTree tree)
        {
            if (!TryReadKeyword(text, node, keywords))
                ReportInvalidValue(text, node, lineInfo, tree);
        }

        protected override IAttribute DefaultValue
        {
            get { return defaultValue; }
        }
    }
}
