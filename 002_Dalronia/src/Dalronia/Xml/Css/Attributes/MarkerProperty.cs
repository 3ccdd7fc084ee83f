/*
 * Parses a marker value that is either a single whole-value keyword, inherit or none, or a pair
 * made of a marker style and a position, such as dot before. The pair is built into a list
 * attribute and stored on the node only if the style is found and the whitespace check that
 * follows passes. Otherwise the value is reported as invalid.
 */
namespace Dalronia.Xml.Css.Attributes
{
	using ListAttribute = Dalronia.Xml.Attributes.ListAttribute;
	using ParseInput = Dalronia.Xml.ParseContext;
	using PropertyName = Dalronia.Xml.AttributeFactory;
    using Dalronia.Xml.Attributes;

    internal class MarkerProperty : CssAttributeParser
    {
        /// <summary>
        /// The three tables use disjoint values 0 to 7, matching the constants below, so an item's
        /// value also tells which table it came from.
        /// </summary>
        private readonly Dalronia.Collections.StringKeyDictionary<IAttribute>
            keywords = AttributeFactory.CreateAttributeMap(
            0, "inherit",
            1, "none" 
            );

        private readonly Dalronia.Collections.StringKeyDictionary<IAttribute>
            markerKeywords = AttributeFactory.CreateAttributeMap(
            2, "accent",
            3, "dot",
            4, "circle",
            5, "disc" 
            );

        private readonly Dalronia.Collections.StringKeyDictionary<IAttribute>
            positionKeywords = AttributeFactory.CreateAttributeMap(
            6, "before",
            7, "after"
           );

        public const int Inherit = 0;
        public const int None = 1;
        public const int Accent = 2;
        public const int Dot = 3;
        public const int Circle = 4;
        public const int Disc = 5;
        public const int Before = 6;
        public const int After = 7;

        internal MarkerProperty(Tag tag, Tag alternateTag)
            : base(tag, alternateTag) { }

        public override void Parse(ParseInput text, IXmlNode node, System.Xml.IXmlLineInfo lineInfo, XmlTree tree)
        {
            if (TryReadKeyword(text, node, keywords))
                return;

            // The list is created before its items are known. If parsing fails it is simply
            // dropped and nothing is stored.
            ListAttribute list = new ListAttribute(Accent, text);

            // Both item reads share i, so the position reader starts where the style reader
            // stopped.
            int i = 0;

            list.Items.Add(CssAttributeParser.ReadKeyedValue(text, ref i, node, markerKeywords));

            // A missing style goes straight to the error report, and the position is never tried
            // in that case.
            if (list.Items[0] != null)
            {
                // The second item is looked up in positionKeywords (before, after).
                list.Items.Add(CssAttributeParser.ReadKeyedValue(text, ref i, node, positionKeywords));

                if (!text.SkipWhitespace(ref i))
                {
                    node.Attributes[(PropertyName)this] = list;
                    return;
                }
            }
            ReportInvalidValue(text, node, lineInfo, tree);
        }
    }
}
