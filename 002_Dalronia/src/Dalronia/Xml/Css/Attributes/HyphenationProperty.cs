/*
 * Accepts the hyphenation keywords inherit, normal, none, unrestricted and suppress, and supplies
 * normal as the default value. A successful parse sets no Depth bits.
 */
namespace Dalronia.Xml.Css.Attributes
{
	using ParseInput = Dalronia.Xml.ParseContext;
	using PropertyName = Dalronia.Xml.AttributeFactory;
    internal class HyphenationProperty : CssAttributeParser
    {
        private readonly Dalronia.Collections.StringKeyDictionary<IAttribute>
            keywords = AttributeFactory.CreateAttributeMap(
            Inherit, "inherit",
            Normal, "normal",
            None, "none",
            Unrestricted, "unrestricted",
            Suppress, "suppress"
            );

        /// <summary>
        /// Taken from the keyword table in the constructor and returned by DefaultValue on every
        /// call.
        /// </summary>
        private readonly IAttribute defaultValue;
        public const int Inherit = 0;
        public const int Normal = 1;
        public const int None = 2;
        public const int Unrestricted = 3;
        public const int Suppress = 4;

        internal HyphenationProperty(Tag tag, Tag alternateTag)
            : base(tag, alternateTag)
        {
            // Field initializers run before the constructor body, so the keyword table is already
            // filled when normal is looked up.
            defaultValue = keywords["normal"];
        }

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
