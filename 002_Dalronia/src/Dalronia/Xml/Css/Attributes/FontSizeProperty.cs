/*
 * Parses font-size as either a length or one of ten keywords, and offers two entry points. Parse
 * handles a standalone declaration and ORs 4 into the node's Depth on success. Read serves as a
 * CompoundReader: it reads from a shared position and sets index to -1 when it read a number or a
 * length. Both entry points try the numeric form before the keywords.
 */
namespace Dalronia.Xml.Css.Attributes
{
	using ParseInput = Dalronia.Xml.ParseContext;
	using PropertyName = Dalronia.Xml.AttributeFactory;
    public class FontSizeProperty : CssAttributeParser, CompoundReader
    {
        private readonly Dalronia.Collections.StringKeyDictionary<IAttribute>
            keywords = AttributeFactory.CreateAttributeMap(
            Inherit, "inherit",
            XxSmall, "xx-small",
            XSmall, "x-small",
            Small, "small",
            Medium, "medium",
            Large, "large",
            XLarge, "x-large",
            XxLarge, "xx-large",
            Larger, "larger",
            Smaller, "smaller"
            );

        public const int Inherit = 0;
        public const int XxSmall = 1;
        public const int XSmall = 2;
        public const int Small = 3;
        public const int Medium = 4;
        public const int Large = 5;
        public const int XLarge = 6;
        public const int XxLarge = 7;
        public const int Larger = 8;
        public const int Smaller = 9;


        /// <summary>
        /// This constructor passes no tags to the base class.
        /// </summary>
        public FontSizeProperty() { }

        public FontSizeProperty(Tag tag, Tag alternateTag)
            : base(tag, alternateTag)
        { }

        public override bool Inherited
        {
            get
            {
                return true;
            }
        }

        public override void Parse(ParseInput text, IXmlNode node, System.Xml.IXmlLineInfo lineInfo, XmlTree tree)
        {
            // The length reader runs first, and the keyword table is consulted only when it
            // returns false. An invalid value returns before ApplyFlags, so Depth is left
            // unchanged.
            if ( !TryReadLength(text, node) && !TryReadKeyword(text, node, keywords))
            {
                ReportInvalidValue(text, node, lineInfo, tree);
                return;
            }

            ApplyFlags(node);
        }

        public IAttribute Read(ParseInput text, ref int position, ref int index, IXmlNode node)
        {
            // A null result means no number or length starts at position. The keyword reader is
            // then tried from the same position.
            IAttribute lv = ReadNumberOrLength(text, ref position);
            if (lv == null)
                return CssAttributeParser.ReadKeyedValue(text, ref position, ref index, node, keywords);

            // A value of -1 in index marks a numeric result. On the keyword path, index is left to
            // ReadKeyedValue.
            index = -1;
            return lv;
        }
        public override void ApplyFlags(IXmlNode node)
        {
            node.Depth |= 4;
        }
    }
}
