/*
 * Reads a background position pair, handing each half to the registry's horizontal and vertical
 * position parsers. Outside a top-level read it accepts a comma-separated list of such pairs. Each
 * pair becomes a two-item ListValue that keeps the source text it came from. A missing half is
 * filled by the other parser's fallback or by a copy of the first value.
 */
using System;
using System.Collections.Generic;

using Dalronia.Xml.Attributes;
using Dalronia.Xml.Styles;

namespace Dalronia.Xml.Css.Attributes
{
	using ElementNode = Dalronia.Xml.IXmlNode;
	using LengthAttribute = Dalronia.Xml.Attributes.LengthAttribute;
    internal class PairValueProperty : ValueListProperty
    {
        private readonly BackgroundPositionHorizontalProperty horizontal;
        private readonly BackgroundPositionVerticalProperty vertical;

        public PairValueProperty(Tag setTag, Tag unsetTag, PropertyRegistry registry)
            : base(setTag, unsetTag, false, KeywordMode.Keywords)
        {
            // The double cast throws if the registered parsers are not instances of these classes.
            horizontal = (BackgroundPositionHorizontalProperty)(object)registry.BackgroundPositionHorizontal;
            vertical = (BackgroundPositionVerticalProperty)(object)registry.BackgroundPositionVertical;
        }

        protected internal override bool Read(ParseContext l, ref int startIndex, ref int length, bool isTopLevelRead, ElementNode theState, out IAttribute value)
        {
            if (isTopLevelRead)
                return ReadItem(l, ref startIndex, ref length, isTopLevelRead, theState, out value);
            return ReadList(l, ref startIndex, ref length, isTopLevelRead, theState, out value, ',');
        }

        protected override bool ReadItem(ParseContext l, ref int startIndex, ref int length, bool isTopLevelRead, ElementNode theState, out IAttribute value)
        {
            int initialStartIndex = startIndex;
            if (horizontal.Read(l, ref startIndex, ref length, true, theState, out value))
            {
                List<IAttribute> pair = new List<IAttribute>();
                pair.Add(value);
                // Both slots start with the horizontal value, so a lone value also serves as the
                // vertical one unless it is replaced below.
                pair.Add(value);
                if (vertical.Read(l, ref startIndex, ref length, true, theState, out value))
                {
                    pair[1] = value;
                }
                else
                {
                    int type = pair[0].Type;
                    // For a length (Type -1) or type 2, a second horizontal read is tried. If it
                    // succeeds, it takes slot 0 and the first value stays in slot 1.
                    if (type == -1 || type == 2)
                    {
                        if (horizontal.Read(l, ref startIndex, ref length, true, theState, out value))
                            pair[0] = value;
                    }
                    else
                    {
                        pair[1] = vertical.fallback;
                    }
                }
                value = new ListValue(pair, l.Substring(initialStartIndex, startIndex - initialStartIndex));
                return true;
            }

            if (vertical.Read(l, ref startIndex, ref length, true, theState, out value))
            {
                List<IAttribute> pair = new List<IAttribute>();
                pair.Add(horizontal.fallback);
                pair.Add(value);
                if (horizontal.Read(l, ref startIndex, ref length, true, theState, out value))
                    pair[0] = value;
                value = new ListValue(pair, l.Substring(initialStartIndex, startIndex - initialStartIndex));
                return true;
            }

            // Neither half could be read, so the position is restored for the next reader.
            startIndex = initialStartIndex;
            value = null;
            return false;
        }
    }
}
