/*
 * Parses a page size either as one keyword, such as auto, landscape or A4, or as one or two
 * numbers that must cover the whole text. A valid list is stored on the node and anything else is
 * reported. No Depth bits are set and no default is supplied.
 */
namespace Dalronia.Xml.Css.Attributes
{
	using ListAttribute = Dalronia.Xml.Attributes.ListAttribute;
	using ParseInput = Dalronia.Xml.ParseContext;
	using PropertyName = Dalronia.Xml.AttributeFactory;
    using Dalronia.Xml.Attributes;

    internal class PageSizeProperty : CssAttributeParser
    {
        public const int Inherit = 0;
        public const int Auto = 1;
        public const int Landscape = 2;
        public const int Portrait = 3;

        public const int Letter = 4;
        public const int Legal = 5;
        public const int Ledger = 6;

        public const int A4 = 7;
        public const int A5 = 8;
        public const int A3 = 9;
        public const int B4 = 10;
        public const int B5 = 11;

        private readonly Dalronia.Collections.StringKeyDictionary<IAttribute>
            keywords = AttributeFactory.CreateAttributeMap(
            Inherit, "inherit",
            Auto, "auto",
            Landscape, "landscape",
            Portrait, "portrait",
            Letter, "letter",
            Legal, "legal",
            Ledger, "ledger",
            A4, "A4",
            A5, "A5",
            A3, "A3",
            B4, "B4",
            B5, "B5"
            );

        public PageSizeProperty(Tag tag, Tag alternateTag)
            : base(tag, alternateTag) { }

        public override void Parse(ParseInput text, IXmlNode node, System.Xml.IXmlLineInfo lineInfo, XmlTree tree)
        {
            if (!TryReadKeyword(text, node, keywords))
            {
                // Built only after the keyword lookup fails, and stored only if the checks below
                // pass.
                ListAttribute list = new ListAttribute();
                int i = 0;
                IAttribute item;

                // Reading stops at the end of the text or at the first item ReadNumberValue cannot
                // parse, and i is left at that point.
                while ((i < text.Length) && (item =
                    ReadNumberValue(text, ref i, node)) != null)
                    list.Items.Add(item);

                // Three conditions must all hold: i must equal Length so nothing is left unread,
                // there must be at least one item, and there must be at most two. Three numbers
                // read to the end give a Count of 3 and are reported as invalid. Empty text that
                // is not a keyword gives a Count of 0 and is reported too.
                if (i == text.Length && list.Items.Count > 0 && list.Items.Count < 3)
                    node.Attributes[(PropertyName)this] = list;
                else
                    ReportInvalidValue(text, node, lineInfo, tree);
            }
        }
    }
}
