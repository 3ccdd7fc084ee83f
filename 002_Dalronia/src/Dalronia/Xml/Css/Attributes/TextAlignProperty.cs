/*
 * Accepts inherit or one of the alignment keywords start, center, end, justify, left and right.
 * Text that matches none of them is handed to the raw-text reader, and the value is reported as
 * invalid only if that also fails. The property is marked as inherited.
 */
namespace Dalronia.Xml.Css.Attributes
{
	using ParseInput = Dalronia.Xml.ParseContext;
	using PropertyName = Dalronia.Xml.AttributeFactory;
    internal class TextAlignProperty : CssAttributeParser
    {
        private readonly Dalronia.Collections.StringKeyDictionary<IAttribute> keywords = AttributeFactory.CreateAttributeMap(
            Inherit, "inherit",
            Start, "start",
            Center, "center",
            End, "end",
            Justify, "justify",
            Left, "left",
            Right, "right"
            );

        public const int Inherit = 0;
        public const int Start = 1;
        public const int Center = 2;
        public const int End = 3;
        public const int Justify = 4;
        public const int Left = 5;
        public const int Right = 6;

        internal TextAlignProperty(Tag tag, Tag alternateTag)
            : base(tag, alternateTag) { }

        public override void Parse(ParseInput text, IXmlNode node, System.Xml.IXmlLineInfo lineInfo, XmlTree tree)
        {
            // Because of the raw-text fallback, a word outside the table is not reported as
            // invalid whenever TryReadRawText returns true.
            if (!TryReadKeyword(text, node, keywords))
                if (!TryReadRawText(text, node))
                    ReportInvalidValue(text, node, lineInfo, tree);
        }

        public override bool Inherited
        {
            get
            {
                return true;
            }
        }
    }
}
