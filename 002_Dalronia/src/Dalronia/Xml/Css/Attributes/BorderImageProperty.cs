/*
 * Parses a border image value as either the none keyword or a sequence: a raw value, four lengths,
 * an optional slash with four widths, and up to two repeat keywords. The result is a ListValue of
 * four items in fixed order: raw value, slice group, width group or null, and repeat group. If a
 * length or a width fails to read, position is rewound to where the value began and nothing is
 * returned.
 */
namespace Dalronia.Xml.Css.Attributes
{
	using ValueGroup = Dalronia.Xml.Attributes.ListAttribute;
	using ReaderContext = Dalronia.Xml.Styles.PropertyRegistry;
	using ElementNode = Dalronia.Xml.IXmlNode;
	using AttributeValue = Dalronia.Xml.IAttribute;
    using Dalronia.Collections;
    using Dalronia.Xml.Attributes;
    using Dalronia.Xml.Styles;
    using System.Collections.Generic;
    using System.Runtime.CompilerServices;
    using System.Xml;

    internal class BorderImageProperty : ValueListProperty
    {
        /// <summary>
        /// These codes equal the ones registered in the constructor: 1 for none in keywords, and 2
        /// to 4 for the repeat keywords.
        /// </summary>
        public const int None = 1;
        public const int Stretch = 2;
        public const int Repeat = 3;
        public const int Round = 4;
        private readonly BorderWidth widthReader;
        private readonly Dalronia.Xml.Collections.KeywordValueCollection keywords = new Dalronia.Xml.Collections.KeywordValueCollection();
        private readonly Dalronia.Xml.Collections.KeywordValueCollection repeatKeywords = new Dalronia.Xml.Collections.KeywordValueCollection();

        internal BorderImageProperty(Tag primaryTag, Tag secondaryTag, ReaderContext registry) : base(primaryTag, secondaryTag, false, KeywordMode.Delegating)
        {
            // The value registered for none is also stored in fallback.
            this.fallback = this.keywords.Add("none", 1);
            this.repeatKeywords.Add("stretch", 2);
            this.repeatKeywords.Add("repeat", 3);
            this.repeatKeywords.Add("round", 4);
            // Widths after the slash are read by the registry's BorderLeftWidth reader; the cast
            // throws InvalidCastException if that reader has another type.
            this.widthReader = (BorderWidth)registry.BorderLeftWidth;
        }

        protected internal override bool Read(ParseContext text, ref int position, ref int itemIndex, bool single, ElementNode node, out AttributeValue value)
        {
            if (this.ReadKeyword(text, ref position, ref itemIndex, single, out value, this.keywords))
            {
                return true;
            }
            int valueStart = position;
            List<AttributeValue> items = new List<AttributeValue>();
            if (this.ReadRawValue(text, ref position, ref itemIndex, true, out value, node))
            {
                items.Add(value);
                List<AttributeValue> sliceValues = new List<AttributeValue>();
                int groupStart = position;
                // Exactly four lengths are required, and fewer than four makes the whole value
                // fail, not just this group.
                for (int i = 0; i < 4; i++)
                {
                    if (!this.ReadLengthValue(text, ref position, ref itemIndex, true, out value))
                    {
                        position = valueStart;
                        value = null;
                        return false;
                    }
                    sliceValues.Add(value);
                }
                // Each group keeps the source text it consumed, taken from groupStart up to the
                // current position.
                items.Add(new ValueGroup(sliceValues, text.Substring(groupStart, position - groupStart)));
                List<AttributeValue> widthValues = new List<AttributeValue>();
                if (text.SkipSeparator('/', ref position))
                {
                    groupStart = position;
                    for (int j = 0; j < 4; j++)
                    {
                        if (!this.widthReader.Read(text, ref position, ref itemIndex, true, node, out value))
                        {
                            position = valueStart;
                            value = null;
                            return false;
                        }
                        widthValues.Add(value);
                    }
                    items.Add(new ValueGroup(widthValues, text.Substring(groupStart, position - groupStart)));
                }
                else
                {
                    // The null keeps the repeat group at index 3 of items whether or not widths
                    // were given.
                    items.Add(null);
                }
                List<AttributeValue> repeatValues = new List<AttributeValue>();
                groupStart = position;
                // Two attempts are made and a miss is skipped, so zero, one or two repeat keywords
                // are accepted; the group may be empty, with an empty source substring.
                for (int k = 0; k < 2; k++)
                {
                    if (this.ReadKeyword(text, ref position, ref itemIndex, true, out value, this.repeatKeywords))
                    {
                        repeatValues.Add(value);
                    }
                }
                items.Add(new ValueGroup(repeatValues, text.Substring(groupStart, position - groupStart)));
                value = new ListValue(items, text.Substring(valueStart, position - valueStart));
                return true;
            }
            value = null;
            return false;
        }
    }
}
