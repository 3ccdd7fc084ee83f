/*
 * Parses background-repeat values, either as one item or as a comma-separated list whose items
 * each go through ReadItem. Each item starts with a keyword from the full set. The repeat-x and
 * repeat-y keywords come back as a lone value. Any other keyword becomes a two-entry list: the
 * first keyword fills both entries, and an optional second keyword then replaces the second entry.
 * For example, "repeat space" gives [repeat, space], and "no-repeat" alone gives [no-repeat,
 * no-repeat].
 */
using System.Collections.Generic;
using Dalronia.Xml.Collections;
 using Dalronia.Xml.Attributes;

namespace Dalronia.Xml.Css.Attributes
{
	using ElementNode = Dalronia.Xml.IXmlNode;
	using AttributeValue = Dalronia.Xml.IAttribute;
    // Defines how a background image is repeated.
    internal class BackgroundRepeat : ValueListProperty
    {
        public const int NoRepeat = 1;
        public const int Space = 3;
        public const int Repeat = 2;
        public const int RepeatX = 5;
        public const int RepeatY = 6;

        /// <summary>
        /// Accepts all five keywords when reading the first keyword of an item.
        /// </summary>
        private readonly Dalronia.Xml.Collections.KeywordValueCollection values = new Dalronia.Xml.Collections.KeywordValueCollection();
        /// <summary>
        /// Holds only no-repeat, repeat and space, so repeat-x and repeat-y are never accepted as a
        /// second keyword.
        /// </summary>
        private readonly Dalronia.Xml.Collections.KeywordValueCollection secondaryValues = new Dalronia.Xml.Collections.KeywordValueCollection();

        public BackgroundRepeat(Tag primaryTag, Tag secondaryTag)
            : base(primaryTag, secondaryTag, false, KeywordMode.Keywords)
        {
            // The value returned by values.Add is registered in secondaryValues too, so a keyword
            // resolves to the same value in either position.
            secondaryValues.Add("no-repeat", values.Add("no-repeat", NoRepeat));
            secondaryValues.Add("repeat", values.Add("repeat", Repeat));
            secondaryValues.Add("space", values.Add("space", Space));
            values.Add("repeat-x", RepeatX);
            values.Add("repeat-y", RepeatY);
        }

        // Read the BackgroundRepeat attribute.
        protected internal override bool Read(ParseContext context, ref int position, ref int limit, bool singleValue, ElementNode node, out AttributeValue value)
        {
            // Read simple value.
            if (singleValue)
                return ReadItem(context, ref position, ref limit, singleValue, node, out value);

            // Read multiple value.
            return ReadList(context, ref position, ref limit, singleValue, node, out value, ',');
        }

        // Read the BackgroundRepeat attribute.
        protected override bool ReadItem(ParseContext context, ref int position, ref int limit, bool singleValue, ElementNode node, out AttributeValue value)
        {
            // Store start
            int start = position;

            // Read the base attribute
            if (!ReadKeyword(context, ref position, ref limit, true, out value, values))
                return false;

            // The value's Type is the keyword's constant, so repeat-x (5) and repeat-y (6) end the
            // item here with no second keyword read.
            switch (value.Type)
            {
                case RepeatX:
                case RepeatY:
                    return true;
            }

            // Create new list.
            List<AttributeValue> items = new List<AttributeValue>();
            // The first keyword is added twice, so the list always has two entries even when no
            // second keyword follows.
            items.Add(value);
            items.Add(value);

            // Read the secondary value if any.
            if (ReadKeyword(context, ref position, ref limit, singleValue, out value, secondaryValues))
                items[1] = value;

            // The source text spans from the stored start to the current position, so it covers
            // both keywords when a second one was read.
            value = new Dalronia.Xml.Attributes.ListValue(items, context.Substring(start, position - start));
            return true;
        }
    }
}
