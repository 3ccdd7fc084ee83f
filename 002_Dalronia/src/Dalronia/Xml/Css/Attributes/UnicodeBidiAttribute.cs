namespace Dalronia.Xml.Css.Attributes
{
	using AttributeValue = Dalronia.Xml.IAttribute;
	using ErrorHandler = Dalronia.Xml.XmlTree;
	using ElementNode = Dalronia.Xml.IXmlNode;
    using Dalronia.Collections;
    using System.Xml;

    /// <summary>
    /// unicode-bidi: normal, embed or bidi-override (or inherit). Not inherited; the initial value is
    /// normal. The numbers follow the constants, as in the other keyword properties.
    /// </summary>
    public class UnicodeBidiAttribute : Dalronia.Xml.Css.Attributes.CssAttributeParser
    {
        public const int Inherit = 0;
        public const int Normal = 1;
        public const int Embed = 2;
        public const int BidiOverride = 3;

        private readonly StringKeyDictionary<AttributeValue> keywords = AttributeFactory.CreateAttributeMap(new object[] { 0, "inherit", 1, "normal", 2, "embed", 3, "bidi-override" });

        internal UnicodeBidiAttribute(Tag primaryTag, Tag secondaryTag) : base(primaryTag, secondaryTag)
        {
            this.DefaultValue = keywords["normal"];
        }

        public override void Parse(ParseContext text, ElementNode node, IXmlLineInfo lineInfo, ErrorHandler errorHandler)
        {
            if (!this.TryReadKeyword(text, node, this.keywords))
            {
                this.ReportInvalidValue(text, node, lineInfo, errorHandler);
            }
        }
    }
}
