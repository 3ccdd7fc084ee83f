/*
 * Parses text-decoration as a list of keywords, read one item at a time through the base list
 * reader. Each item is looked up in a table holding none plus on and off forms such as underline
 * and no-underline. The property is inherited and defaults to a list holding the single value
 * none.
 */
namespace Dalronia.Xml.Css.Attributes
{
	using ListAttribute = Dalronia.Xml.Attributes.ListAttribute;
	using DefaultValue2 = Dalronia.Xml.Attributes.IntegerAttribute;
	using ParseInput = Dalronia.Xml.ParseContext;
    using Dalronia.Xml.Attributes;

    // none | [ underline || overline || line-through || blink ]
    internal class TextDecorationProperty : ValueListProperty
    {
        /// <summary>
        /// Built in the constructor as a one-item list holding a new none value, separate from the
        /// table's none entry.
        /// </summary>
        private ListAttribute defaultValue;

        /// <summary>
        /// Filled in the constructor and consulted by ReadItem for each item.
        /// </summary>
        private readonly Xml.Collections.KeywordValueCollection keywords = new Xml.Collections.KeywordValueCollection();

        // Depth bit 4 is the bit the text style builders test before they read the text properties.
        public TextDecorationProperty(Tag tag, Tag alternateTag)
            : base(tag, alternateTag, false, (KeywordMode)4)
        {
            // The table entry for none becomes the fallback, so none is the default both on the
            // table side and through defaultValue.
            fallback = keywords.Add("none", TextDecorationProperty.None);
            // Each decoration has an on keyword and a no- keyword with the next higher value,
            // giving the pairs 2 and 3, 4 and 5, 6 and 7, and 8 and 9.
            keywords.Add("underline", TextDecorationProperty.Underline);
            keywords.Add("no-underline", TextDecorationProperty.NoUnderline);
            keywords.Add("overline", TextDecorationProperty.Overline);
            keywords.Add("no-overline", TextDecorationProperty.NoOverline);
            keywords.Add("line-through", TextDecorationProperty.LineThrough);
            keywords.Add("no-line-through", TextDecorationProperty.NoLineThrough);
            keywords.Add("blink", TextDecorationProperty.Blink);
            keywords.Add("no-blink", TextDecorationProperty.NoBlink);

            defaultValue = new ListAttribute(
                                                       new IAttribute[] { new AttributeValue(TextDecorationProperty.None, "none") }
                                        );
        }

        /// <summary>
        /// Returns the same list object on every call.
        /// </summary>
        protected override IAttribute DefaultValue
        {
            get
            {
                return defaultValue;
            }
        }


        public override bool Inherited
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// ReadList is given the NUL character as its final argument. Each item is parsed by
        /// ReadItem below.
        /// </summary>
        protected internal override bool Read(ParseInput text, ref int position, ref int index, bool isNew, IXmlNode node, out IAttribute value)
        {
            return ReadList(text, ref position, ref index, isNew, node, out value, '\0');
        }

        /// <summary>
        /// Each item must be a single keyword from the table. No numeric or raw-text reader is
        /// tried per item.
        /// </summary>
        protected override bool ReadItem(ParseInput text, ref int position, ref int index, bool isNew, IXmlNode node, out IAttribute value)
        {
            return ReadKeyword(text, ref position, ref index, isNew, out value, keywords);
        }

        public const int Inherit = 0;

        public const int None = 1;

        public const int Underline = 2;

        public const int NoUnderline = 3;

        public const int Overline = 4;

        public const int NoOverline = 5;

        public const int LineThrough = 6;

        public const int NoLineThrough = 7;

        public const int Blink = 8;

        public const int NoBlink = 9;


    }
}
