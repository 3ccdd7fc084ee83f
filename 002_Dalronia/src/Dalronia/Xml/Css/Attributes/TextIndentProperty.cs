/*
 * Accepts only the keywords in its table: inherit, relative, start, end, center, justify and size.
 * Anything else is reported as invalid, since no numeric reader is tried. No Depth bits or default
 * value are set.
 */
namespace Dalronia.Xml.Css.Attributes
{
	using ParseInput = Dalronia.Xml.ParseContext;
	using PropertyName = Dalronia.Xml.AttributeFactory;
    internal class TextIndentProperty : CssAttributeParser
    {
        /// <summary>
        /// Maps each keyword to the constant of the same name, values 0 to 6 in declaration order.
        /// </summary>
        private readonly Dalronia.Collections.StringKeyDictionary<IAttribute> keywords = AttributeFactory.CreateAttributeMap(
            Inherit, "inherit",
            Relative, "relative",
            Start, "start",
            End, "end",
            Center, "center",
            Justify, "justify",
            Size, "size"
            );
        
        public const int Inherit = 0;
        public const int Relative = 1;
        public const int Start = 2;
        public const int End = 3;
        public const int Center = 4;
        public const int Justify = 5;
        public const int Size = 6;

        internal TextIndentProperty(Tag tag, Tag alternateTag)
            : base(tag, alternateTag) { }

        public override void Parse(ParseInput text, IXmlNode node, System.Xml.IXmlLineInfo lineInfo, XmlTree tree)
        {
            if (!TryReadKeyword(text, node, keywords))
                ReportInvalidValue(text, node, lineInfo, tree);
        }
    }

}
