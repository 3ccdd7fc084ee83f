/*
 * Base class for properties whose value is read piece by piece from a ParseContext. Subclasses
 * implement Read and either ReadItem or ReadMultiItem, and use the helpers here for keywords,
 * colours, lengths, integers, and raw or url(...) text. The readers take startIndex and length by
 * reference and advance startIndex past a value they read. The keyword, length, number and raw
 * readers then set length to -1, meaning no identifier length has been measured yet. Parse makes
 * one non-top-level call to Read, stores the result in the node's Attributes under this parser,
 * and ORs flagGroup into the node's Depth flags. ReadList and ReadMultiValue build list values and
 * also accept an item wrapped in parentheses.
 */
using System;
using System.Collections.Generic;
using System.Xml;

using Dalronia.Collections;
using Dalronia.Xml.Attributes;
using Dalronia.Xml.Collections;
using Dalronia.Xml.Styles;

namespace Dalronia.Xml.Css.Attributes
{
	using ColorAttribute = Dalronia.Xml.Attributes.ColorAttribute;
	using LengthAttribute = Dalronia.Xml.Attributes.LengthAttribute;
	using ErrorHandler = Dalronia.Xml.XmlTree;
	using ElementNode = Dalronia.Xml.IXmlNode;
	using StringListAttribute = Dalronia.Xml.Attributes.ListAttribute;
    public abstract class ValueListProperty : Dalronia.Xml.Css.Attributes.CssAttributeParser
    {
        /// <summary>
        /// Parse ORs this into the node's Depth flags, both after a successful read and after
        /// inherit.
        /// </summary>
        internal KeywordMode flagGroup;
        internal bool allowEmpty;
        /// <summary>
        /// Value a companion parser uses for a missing half; PairValueProperty reads it from the
        /// horizontal and vertical position parsers.
        /// </summary>
        internal IAttribute fallback;

        protected internal abstract bool Read(ParseContext l, ref int startIndex, ref int length, bool isTopLevelRead, ElementNode theState, out IAttribute value);

        protected ValueListProperty(Tag setTag, Tag unsetTag, bool allowEmpty, KeywordMode flagGroup) : base(setTag, unsetTag)
        {
            this.allowEmpty = allowEmpty;
            this.flagGroup = flagGroup;
        }


        public override void Parse(ParseContext l, ElementNode theState, IXmlLineInfo lineInfo, ErrorHandler tagLocker)
        {
            // A length of -1 means nothing has been measured, so ReadKeyword measures the
            // identifier at the start position.
            int start = 0, i = -1;
            IAttribute value;
            if (!Read(l, ref start, ref i, false, theState, out value))
            {
                // Inherit is tried only after Read fails. The flags are set here as well, but this
                // method stores nothing in Attributes.
                if (TryReadInherit(l, theState))
                {
                    theState.Depth |= (int)flagGroup;
                    return;
                }
                ReportInvalidValue(l, theState, lineInfo, tagLocker);
                return;
            }

            theState.Attributes[this] = value;
            theState.Depth |= (int)flagGroup;
        }

        /// <summary>
        /// A zero separator uses SkipOptionalSeparator with a comma; any other character is passed
        /// to SkipSeparator. The result decides whether ReadList reads another item.
        /// </summary>
        protected bool SkipSeparator(ParseContext l, ref int startIndex, char separator)
        {
            if (separator == 0)
                return l.SkipOptionalSeparator(',', ref startIndex);
            return l.SkipSeparator(separator, ref startIndex);
        }

        /// <summary>Reads "a   b" or "a , b"</summary>
        protected bool ReadList(ParseContext l, ref int startIndex, ref int length, bool isTopLevelRead, ElementNode theState, out IAttribute value, char separator)
        {
            value = null;
            if (!l.SkipOptionalSeparator(',', ref startIndex))
                return false;

            // current and onlyStartLength hold the position and length just after the last item
            // read, so a failed attempt can roll back to them; onlyStart marks where the list text
            // begins.
            int current = startIndex;

            int onlyStart = startIndex;
            int onlyStartLength = length;

            List<IAttribute> attributesList = new List<IAttribute>();
            do
            {
                IAttribute item;
                if (ReadItem(l, ref startIndex, ref length, isTopLevelRead, theState, out item))
                {
                    attributesList.Add(item);
                    current = startIndex;
                    onlyStartLength = length;
                }
                else
                {
                    // An item wrapped in parentheses also counts: after '(' the item must be
                    // followed by ')' once the optional separator is skipped.
                    if (l[startIndex] == '(')
                    {
                        startIndex++;
                        if (ReadItem(l, ref startIndex, ref length, isTopLevelRead, theState, out item))
                        {
                            if (l.SkipOptionalSeparator(',', ref startIndex))
                            {
                                if (l[startIndex++] == ')')
                                {
                                    attributesList.Add(item);
                                    current = startIndex;
                                    onlyStartLength = length;
                                    // In a do-while, continue jumps to the loop condition, so a
                                    // separator is still needed before the next item.
                                    continue;
                                }
                            }
                        }
                    }
                    break;
                }
            } while (SkipSeparator(l, ref startIndex, separator));

            // The list keeps its items in source order, together with the text from onlyStart to
            // the current position.
            if (attributesList.Count > 0)
            {
                value = new StringListAttribute(attributesList, l.Substring(onlyStart, startIndex - onlyStart));
                return true;
            }

            // When no item was read, the position rolls back and a whole list in parentheses, such
            // as "(a b)", is tried through a recursive ReadList after the '('.
            startIndex = current;
            length = onlyStartLength;
            if (l[startIndex] == '(')
            {
                startIndex++;
                if (ReadList(l, ref startIndex, ref length, isTopLevelRead, theState, out value, separator))
                    if (l.SkipOptionalSeparator(',', ref startIndex))
                        if (l[startIndex++] == ')')
                            return true;
            }
            // Any failure of the parenthesized attempt restores the position from before it.
            startIndex = current;
            length = onlyStartLength;
            value = null;
            return false;
        }

        /// <summary>
        /// Subclasses that use ReadList must override this, because the base version throws.
        /// </summary>
        protected virtual bool ReadItem(ParseContext l, ref int startIndex, ref int length, bool isTopLevelRead, ElementNode theState, out IAttribute value)
        {
            throw new InvalidOperationException();
        }

        /// <summary>Reads a keyword from the given collection</summary>
        protected bool ReadKeyword(ParseContext l, ref int startIndex, ref int length, bool isTopLevelRead, out IAttribute value, KeywordValueCollection keywords)
        {
            value = null;
            if (!l.SkipOptionalSeparator(',', ref startIndex))
                return false;

            // A negative length means unmeasured, so the identifier length at startIndex is
            // computed here; a length already measured by an earlier reader is reused.
            if (length < 0)
                length = l.GetIdentifierLength(startIndex);

            if (length <= 0)
                return false;

            // keywords must actually be a StringKeyDictionary<IAttribute>; otherwise this cast
            // throws InvalidCastException.
            int key = l.GetHashCode<IAttribute>((StringKeyDictionary<IAttribute>)keywords, startIndex, length);

            int mapIndex = l.FindKeyword<IAttribute>(keywords, startIndex, length, key);
            if (mapIndex != -1)
            {
                // On a match, startIndex moves past the keyword and the map entry itself is
                // returned. On no match, this method does not move startIndex back and length
                // keeps its measured value.
                startIndex += length;
                length = -1; // End of value reached. Don't read again
                value = keywords.Entries[mapIndex].value;
                return true;
            }
            return false;
        }

        protected bool ReadNamedValue(ParseContext l, ref int startIndex, ref int length, bool isTopLevelRead, out IAttribute value)
        {
            // Colours are looked up in CssColorTable.Colors, and any result that is not a
            // ColorAttribute makes the read fail.
            ColorAttribute color = ReadColorValue(l, ref startIndex, ref length, null, CssColorTable.Colors) as ColorAttribute;
            value = color;
            return value != null;
        }

        protected bool ReadLengthValue(ParseContext l, ref int startIndex, ref int length, bool isTopLevelRead, out IAttribute value)
        {
            // On success, length is reset to -1 so that a following keyword read measures again.
            LengthAttribute lengthValue = ReadLength(l, ref startIndex, 0, !isTopLevelRead, false, true);
            value = lengthValue;
            if (value != null)
            {
                length = -1;
                return true;
            }
            return false;
        }

        protected bool ReadNumber(ParseContext l, ref int startIndex, ref int length, bool isTopLevelRead, out IAttribute value)
        {
            if ((value = ReadInteger(l, ref startIndex, null)) != null)
            {
                length = -1;
                return true;
            }
            return false;
        }

        /// <summary>Reads a quoted string, a url(...) or an unquoted value</summary>
        protected bool ReadRawValue(ParseContext l, ref int startIndex, ref int length, bool isTopLevelRead, out IAttribute value, ElementNode theState)
        {
            // The node's line and position, formatted as "#line#position", are passed to every
            // CssUrlAttribute built here.
            string fileName = string.Format("#{0}#{1}", theState.Content.LineNumber, theState.Content.LinePosition);
            l.SkipOptionalSeparator(',', ref startIndex);
            int initialStartIndex = startIndex;
            switch (l[startIndex])
            {
                // A quoted value is scanned to the matching quote and one character past it, so
                // the quotes stay in the stored text.
                case '\'':
                    do { startIndex++; }
                    while (startIndex < l.Length && l[startIndex] != '\'');
                    // With no closing quote the scan stops at l.Length and this step makes
                    // startIndex l.Length + 1; the range check below then fails and restores the
                    // position.
                    startIndex++;
                    break;
                case '"':
                    do { startIndex++; }
                    while (startIndex < l.Length && l[startIndex] != '"');
                    startIndex++;
                    break;
                // For url(...) only the text inside the parentheses is stored, without surrounding
                // quotes: for url("a.png"), startRange moves past the opening quote and endRange
                // stops at the closing one, giving a.png.
                case 'u':
                    if (l.StartsWith("url(", startIndex))
                    {
                        startIndex += 4;
                        l.SkipOptionalSeparator(',', ref startIndex);
                        int startRange = startIndex;
                        int endRange;
                        switch (l[startIndex])
                        {
                            case '"':
                                do { startIndex++; }
                                while (startIndex < l.Length && l[startIndex] != '"');
                                endRange = startIndex;
                                startIndex++; startRange++;
                                l.SkipOptionalSeparator(',', ref startIndex);
                                break;
                            case '\'':
                                do { startIndex++; }
                                while (startIndex < l.Length && l[startIndex] != '\'');
                                endRange = startIndex;
                                startIndex++; startRange++;
                                l.SkipOptionalSeparator(',', ref startIndex);
                                break;
                            default:
                                while (startIndex < l.Length && l[startIndex] != ')')
                                    startIndex++;
                                endRange = startIndex;
                                break;
                        }
                        // A url must end in ')' after the optional separator; otherwise the read
                        // fails and startIndex is restored.
                        if (l[startIndex] == ')')
                        {
                            startIndex++;
                            l.SkipOptionalSeparator(',', ref startIndex);
                            value = new CssUrlAttribute(l.ToString(startRange, endRange - startRange), theState.Content.Source.BaseUri, fileName);
					        length = -1;
                            return true;
                        }
                        else
                        {
                            startIndex = initialStartIndex;
                            value = null;
                            return false;
                        }
                    }
                    // Any other value that starts with 'u' is read as an unquoted value.
                    goto default;
                default:
                    // Inside a list read, an unquoted value takes the rest of the input; at top
                    // level it stops at whitespace, a comma or ')'.
                    if (!isTopLevelRead)
                        while (startIndex < l.Length)
                            startIndex++;
                    else
                        while (startIndex < l.Length && !Char.IsWhiteSpace(l[startIndex]) && l[startIndex] != ',')
                            if (l[startIndex] == ')')
                                break;
                            else
                                startIndex++;

                    break;
            }

            // An empty match fails, for example a top-level read that starts at a comma, and so
            // does a position past the end.
            if (startIndex > initialStartIndex && startIndex <= l.Length)
            {
                value = new CssUrlAttribute(l.ToString(initialStartIndex, startIndex - initialStartIndex), theState.Content.Source.BaseUri, fileName);
			    length = -1;
                return true;
            }
            else
            {
                startIndex = initialStartIndex;
                value = null;
                return false;
            }
        }

        // Reads at most one value of each item kind, in any order
        protected bool ReadMultiValue(ParseContext l, ref int startIndex, ref int length, bool isTopLevelRead, ElementNode theState, out IAttribute value, int itemsCount)
        {
            int initialStartIndex = startIndex;
            int initialLength = length;

            // There is one slot per item kind, and all start as null. A filled slot is never tried
            // again, so a second value of the same kind ends the read.
            List<IAttribute>
                resultAttributesList = new List<IAttribute>();
            for (int i = 0; i < itemsCount; i++)
                resultAttributesList.Add(null);

            bool result = false;
            while (startIndex < l.Length)
            {
                bool hasMoreResults = false;
                // Each pass tries the empty slots in order and stops at the first success, so the
                // next pass starts again from slot 0. With two kinds and input "B A", pass one
                // fills slot 1 with B, pass two fills slot 0 with A, and pass three reads nothing
                // and ends.
                for (int i = 0; i < itemsCount; i++)
                {
                    int currentStartIndex = startIndex;
                    int currentLength = length;

                    if (resultAttributesList[i] == null)
                    {
                        if (ReadMultiItem(l, ref startIndex, ref length, true, theState, out value, i))
                        {
                            resultAttributesList[i] = value;
                            hasMoreResults = true;
                            break;
                        }
                        else
                        {
                            // As in ReadList, an item in parentheses is accepted when ')' follows
                            // it.
                            if (l[startIndex] == '(')
                            {
                                startIndex++;
                                if (ReadMultiItem(l, ref startIndex, ref length, true, theState, out value, i))
                                {
                                    if (l.SkipOptionalSeparator(',', ref startIndex))
                                    {
                                        if (l[startIndex++] == ')')
                                        {
                                            resultAttributesList[i] = value;
                                            hasMoreResults = true;
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // A failed attempt at this slot rolls back, so the next slot starts from the
                    // same position.
                    startIndex = currentStartIndex;
                    length = currentLength;
                }

                if (!hasMoreResults)
                    break;
                else
                    result = true;
            }

            if (result)
            {
                // Slots that were never read stay null in the resulting ListValue.
                value = new ListValue(resultAttributesList, l.Substring(initialStartIndex, startIndex - initialStartIndex));
                return true;
            }
            else
            {
                length = initialLength;
                startIndex = initialStartIndex;
                value = null;
                return false;
            }
        }

        /// <summary>
        /// Subclasses that call ReadMultiValue must override this, because the base version throws.
        /// </summary>
        protected virtual bool ReadMultiItem(ParseContext l, ref int startIndex, ref int length, bool isTopLevelRead, ElementNode theState, out IAttribute value, int itIndex)
        {
            throw new InvalidOperationException();
        }
    }
    /// <summary>
    /// The kind of value a list property reads. Parse ORs it into the node's Depth flags when a
    /// value (or inherit) is read. The margin and padding readers also set the Depth bit that the
    /// layout's margin (8) and padding (16) collections test before they read the attributes; the
    /// background readers (Keywords) the bit 1 the background style builder tests, the border
    /// readers (Delegating) the bit 2 the border parsers test, the baseline and vertical-align
    /// readers (AlignmentBaseline, BaselineShift) the bit 128 the baseline properties test.
    /// </summary>
    [Flags]
    public enum KeywordMode
    {
        /// <summary>
        /// Zero adds no bit when ORed into Depth.
        /// </summary>
        Default = 0,
        Margins = 8,
        Paddings = 16,
        Keywords = 1,
        Length = 0x40000,
        KeywordOrLength = Keywords | Length,
        KeywordsOrNumber = Keywords | 0x80000,
        Delegating = 2,
        Shorthand = 0x200000,
        Enumerated = 0x400000,
        /// <summary>
        /// AlignmentBaseline and BaselineShift share 0x80, so the Depth flags cannot tell them
        /// apart.
        /// </summary>
        AlignmentBaseline = 0x80,
        BaselineShift = 0x80,
        Space = 0x2000000
    }
}
