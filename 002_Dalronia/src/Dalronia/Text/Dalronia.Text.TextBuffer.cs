/*
 * Holds a sequence of TextElement values, one per code point, with optional parallel lists of
 * advances, heights, baselines, descents, leadings, markers, directions and spacings, and lets
 * callers build, walk and print it. Elements are appended through AddText and AddElement.
 * CreateStartCursor gives the position before the first element, and CreateEndCursor gives the
 * last element plus the last index of each parallel list that exists. Walks start from position -2
 * and step with Elements.NextIndex. AddReference and Release keep a count, and Release calls
 * Dispose when the count returns to zero.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Dalronia.Collections;
using Dalronia.Fonts;

namespace Dalronia.Text
{
    using Direction = Dalronia.Formatting.Layout.Direction;
    using LayoutResult = Dalronia.Text.CharacterRun;

    public partial class TextBuffer : IResettable, IDisposable
    {
        /// <summary>
        /// Each Grow constant is 1 shifted left by the Ordinal constant after it, so GrowKerning is
        /// 1 &lt;&lt; 2 = 4 and GrowHorizontalScale is 1 &lt;&lt; 7 = 128; all eight bits together
        /// make 255, which TextElement.ToString prints as ALL.
        /// </summary>
        public const int GrowBidi = 1;
        public const int BidiOrdinal = 0;
        public const int GrowEmphasis = 2;
        public const int EmphasisOrdinal = 1;
        public const int GrowKerning = 4;
        public const int KerningOrdinal = 2;
        public const int GrowBaseline = 8;
        public const int BaselineOrdinal = 3;
        public const int GrowWordSpacing = 16;
        public const int WordSpacingOrdinal = 4;
        public const int GrowCharSpacing = 32;
        public const int CharSpacingOrdinal = 5;
        public const int GrowGlyphMargin = 64;
        public const int GlyphMarginOrdinal = 6;
        public const int GrowHorizontalScale = 128;
        public const int HorizontalScaleOrdinal = 7;

        public List<object> Extras;
        public object UserData;

        internal TextCursor Cursor;
        /// <summary>
        /// Filled on the first read of Layout and returned as it is by later reads.
        /// </summary>
        internal LayoutResult layoutCache;

        /// <summary>
        /// Every constructor sets Elements. The lists below stay null unless the full constructor
        /// sets them, AddAdvance creates Advances, or callers assign the public Markers, which is
        /// why CreateEndCursor checks each one for null.
        /// </summary>
        public Dalronia.Collections.GrowableList<TextElement> Elements;
        public Dalronia.Collections.GrowableList<int> Markers;
        internal Dalronia.Collections.GrowableList<double> Advances;
        internal Dalronia.Collections.GrowableList<double> Heights;
        internal Dalronia.Collections.GrowableList<double> Baselines;
        internal Dalronia.Collections.GrowableList<double> Descents;
        internal Dalronia.Collections.GrowableList<double> Leadings;
        internal Dalronia.Collections.GrowableList<Direction> Styles;
        internal Dalronia.Collections.GrowableList<double> Spacings;

        /// <summary>
        /// Taking the element by ref changes the struct stored in Elements.Items in place, where a
        /// plain local would change only a copy; afterwards the element drops out of ToString and
        /// ToMarkup text and IsRenderable is false.
        /// </summary>
        public void MarkHidden(int index)
        {
            ref TextElement element = ref Elements.Items[index];
            element.Flags = element.Flags | TextFlags.Hidden;
        }

        /// <summary>
        /// Starts at 0; AddReference raises it, Release lowers it, and both treat -1 as disposed.
        /// </summary>
        private int referenceCount;

        public Cache<TextCursor> PendingCursors = new Cache<TextCursor>();

        public Cache<TextCursor> ResolvedCursors = new Cache<TextCursor>();

        /// <summary>
        /// Only Elements is created here; every parallel list remains null.
        /// </summary>
        public TextBuffer()
        {
            this.Elements = new Dalronia.Collections.GrowableList<TextElement>();
        }

        internal TextBuffer(Dalronia.Collections.GrowableList<TextElement> elements)
        {
            this.Elements = elements;
        }

        /// <summary>
        /// Stores references to the given lists rather than copying them, then sets every Grow bit
        /// on the first element.
        /// </summary>
        public TextBuffer(Dalronia.Collections.GrowableList<TextElement> elements, Dalronia.Collections.GrowableList<double> advances, Dalronia.Collections.GrowableList<double> baselines, Dalronia.Collections.GrowableList<double> heights, Dalronia.Collections.GrowableList<double> descents, Dalronia.Collections.GrowableList<double> leadings, Dalronia.Collections.GrowableList<int> markers, Dalronia.Collections.GrowableList<Direction> styles, Dalronia.Collections.GrowableList<double> spacings)
        {
            this.Elements = elements;
            Advances = advances;
            Baselines = baselines;
            Heights = heights;
            Descents = descents;
            Leadings = leadings;
            Markers = markers;
            Styles = styles;
            Spacings = spacings;
            // A value of 255 sets all eight Grow bits at once, so the first element
            // reports ":grow ALL;" in TextElement.ToString.
            this.Elements.Items[this.Elements.FirstIndex()].GrowFlags = 255;
        }

        /// <summary>
        /// Built lazily from a range that runs from a new start cursor to a new end cursor, plus
        /// another new start cursor for the FilteredCursor, so the range and the filter hold
        /// separate cursor objects.
        /// </summary>
        internal LayoutResult Layout
        {
            get
            {
                if (layoutCache == null)
                {
                    layoutCache = new LayoutResult(new TextRange(CreateStartCursor(), CreateEndCursor()), new FilteredCursor(CreateStartCursor()));
                }
                return layoutCache;
            }
        }

        /// <summary>
        /// Appends at the end of Elements; the three-argument TextElement constructor starts
        /// GrowFlags at 0.
        /// </summary>
        public void AddElement(int character, GlyphLayout style, TextFlags flags)
        {
            Elements.Add(new TextElement(character, style, flags));
        }

        /// <summary>
        /// The list is created on the first call if Advances is still null; each call appends one
        /// advance to it.
        /// </summary>
        public void AddAdvance(double advance)
        {
            if (Advances == null)
            {
                Advances = new Dalronia.Collections.GrowableList<double>();
            }
            Advances.Add(advance);
            // The grow bit goes on the first element, not on the new advance, and 2 is the
            // GrowEmphasis bit, so that element's ToString shows EM.
            ref TextElement element = ref this.Elements.Items[this.Elements.FirstIndex()];
            element.GrowFlags = element.GrowFlags | 2;
        }

        /// <summary>
        /// The loop relies on ReadCodePoint moving position forward through its ref argument; each
        /// pass adds one element with no style and no flags, and an empty string adds nothing.
        /// </summary>
        public void AddText(string text)
        {
            int position = 0;
            while (position < text.Length)
            {
                AddElement(Utils.ReadCodePoint(text, ref position), null, TextFlags.None);
            }
        }

        /// <summary>
        /// ToString and ToMarkup pass -2 to NextIndex to reach the first element. The same -2 goes
        /// into the element index and every parallel-list index, whether or not that list exists.
        /// </summary>
        public TextCursor CreateStartCursor()
        {
            return new TextCursor(this, -2)
            {
                markerIndex = -2,
                baselineIndex = -2,
                leadingIndex = -2,
                advanceIndex = -2,
                styleIndex = -2,
                spacingIndex = -2,
                heightIndex = -2,
                descentIndex = -2
            };
        }

        /// <summary>
        /// The element index is the last one, while each parallel-list index is set only when that
        /// list exists; for a null list it keeps whatever the TextCursor constructor gives it.
        /// </summary>
        public TextCursor CreateEndCursor()
        {
            TextCursor cursor = new TextCursor(this, Elements.LastIndex());
            if (Markers != null)
            {
                cursor.markerIndex = Markers.LastIndex();
            }
            if (Baselines != null)
            {
                cursor.baselineIndex = Baselines.LastIndex();
            }
            if (Leadings != null)
            {
                cursor.leadingIndex = Leadings.LastIndex();
            }
            if (Advances != null)
            {
                cursor.advanceIndex = Advances.LastIndex();
            }
            if (Styles != null)
            {
                cursor.styleIndex = Styles.LastIndex();
            }
            if (Spacings != null)
            {
                cursor.spacingIndex = Spacings.LastIndex();
            }
            if (Heights != null)
            {
                cursor.heightIndex = Heights.LastIndex();
            }
            if (Descents != null)
            {
                cursor.descentIndex = Descents.LastIndex();
            }
            return cursor;
        }

        /// <summary>
        /// This walks from start through end, with the start element itself excluded and the end
        /// element included. If end is never reached, the loop does not stop by itself. An empty
        /// range should be passed as the same position twice only if NextIndex can return to it.
        /// </summary>
        public string ToString(int start, int end)
        {
            System.Text.StringBuilder builder = new System.Text.StringBuilder();
            int position = start;
            do
            {
                // NextIndex runs before the hidden check, which is why start itself is never
                // appended.
                position = Elements.NextIndex(position);
                // Elements flagged Hidden add nothing to the string, but the walk still
                // moves past them.
                if (!Elements.Items[position].IsHidden)
                {
                    Utils.AppendCodePoint(builder, Elements[position].Character);
                }
            } while (position != end);
            return builder.ToString();
        }

        public override string ToString()
        {
            // Starting at -2 takes in every element up to LastIndex.
            return ToString(-2, Elements.LastIndex());
        }

        /// <summary>
        /// Writes the characters inside &lt;b&gt; tags and, after any element that allows a break,
        /// carries a soft hyphen or forces a break, closes the bold around a superscript ÷, - or !.
        /// Skipped and hidden elements print no character but still emit their markers. Example: a
        /// then b, with BreakAllowed on a, gives
        /// &lt;b&gt;a&lt;/b&gt;&lt;sup&gt;÷&lt;/sup&gt;&lt;b&gt;b&lt;/b&gt;.
        /// </summary>
        public string ToMarkup()
        {
            FormatBuilder builder = new FormatBuilder();
            builder.Append("<b>");
            int position = -2;
            while (true)
            {
                position = Elements.NextIndex(position);
                // A value of -1 from NextIndex ends the walk here, after the closing tag is written.
                if (position == -1)
                {
                    builder.Append("</b>");
                    return builder.ToString();
                }
                if ((Elements[position].Flags & (TextFlags.Skipped | TextFlags.Hidden)) == 0)
                {
                    // A code point above U+FFFF is written as a surrogate pair; others are cast to
                    // char directly.
                    if (Elements[position].Character > 0xFFFF)
                    {
                        builder.Append(char.ConvertFromUtf32(Elements[position].Character));
                    }
                    else
                    {
                        builder.Append((char)Elements[position].Character);
                    }
                }
                if ((Elements[position].Flags & TextFlags.BreakAllowed) != 0)
                {
                    builder.Append("</b><sup>÷</sup><b>");
                }
                if ((Elements[position].Flags & TextFlags.SoftHyphen) != 0)
                {
                    builder.Append("</b><sup>-</sup><b>");
                }
                if ((Elements[position].Flags & TextFlags.ForcedBreak) != 0)
                {
                    builder.Append("</b><sup>!</sup><b>");
                }
            }
        }

        /// <summary>
        /// Throws once the count is -1; otherwise each call should be matched by one Release.
        /// </summary>
        public void AddReference()
        {
            if (referenceCount == -1)
            {
                throw new ObjectDisposedException("TextData");
            }
            referenceCount++;
        }

        /// <summary>
        /// A count of -1 makes this do nothing and a count of 0 throws; the call that takes the
        /// count from 1 to 0 is the one that calls Dispose. A new buffer starts at 0, so Release
        /// before any AddReference throws.
        /// </summary>
        public void Release()
        {
            if (referenceCount == -1)
            {
                return;
            }
            if (referenceCount == 0)
            {
                throw new System.InvalidOperationException();
            }
            referenceCount--;
            if (referenceCount == 0)
            {
                Dispose();
            }
        }

        public int ReferenceCount
        {
            get
            {
                return referenceCount;
            }
        }

        /// <summary>
        /// A value type: a copy read out of Elements does not change the stored element unless it
        /// is accessed by ref, as MarkHidden and AddAdvance do.
        /// </summary>
        public struct TextElement
        {
            /// <summary>
            /// Covers the top five bits of Flags, where Level is kept.
            /// </summary>
            private const uint LevelMask = 4160749568u;

            public int Character;

            public GlyphLayout Style;

            public int GrowFlags;

            public TextFlags Flags;

            public TextElement(int character) : this(character, null, TextFlags.None, 0)
            {
            }

            public TextElement(int character, GlyphLayout style, TextFlags flags) : this(character, style, flags, 0)
            {
            }

            public TextElement(int character, GlyphLayout style, TextFlags flags, int growFlags)
            {
                this.Character = character;
                this.Style = style;
                this.Flags = flags;
                this.GrowFlags = growFlags;
            }

            /// <summary>
            /// Level sits in bits 27 to 31, so it holds 0 to 31. The setter first clears those bits
            /// with 134217727, which keeps the low 27, then ORs in value &lt;&lt; 27; Level = 3
            /// adds 3 &lt;&lt; 27 = 402653184 and leaves every other flag as it was.
            /// </summary>
            public int Level
            {
                get
                {
                    return (int)(((uint)Flags & LevelMask) >> 27);
                }
                set
                {
                    Flags &= (TextFlags)134217727;
                    Flags = (TextFlags)((int)Flags | (value << 27));
                }
            }

            public bool IsSkipped
            {
                get
                {
                    return (Flags & TextFlags.Skipped) != TextFlags.None;
                }
                set
                {
                    if (value)
                    {
                        Flags |= TextFlags.Skipped;
                        return;
                    }
                    if (IsSkipped)
                    {
                        // Subtracting 4 clears the bit only because IsSkipped was just checked to
                        // be set; this assumes Skipped has the value 4.
                        Flags = (Flags - 4);
                    }
                }
            }

            /// <summary>
            /// Same test as IsRenderable, but also false for Character 32, the space code point,
            /// written here through GrowCharSpacing, which has the same value.
            /// </summary>
            public bool IsVisible
            {
                get
                {
                    return (Flags & (TextFlags.Skipped | TextFlags.Hidden)) == TextFlags.None && !(Character == GrowCharSpacing);
                }
            }

            public bool IsRenderable
            {
                get
                {
                    return (Flags & (TextFlags.Skipped | TextFlags.Hidden)) == TextFlags.None;
                }
            }

            public bool IsHidden
            {
                get
                {
                    return (Flags & TextFlags.Hidden) != TextFlags.None;
                }
                set
                {
                    if (value)
                    {
                        Flags |= TextFlags.Hidden;
                        return;
                    }
                    if (IsHidden)
                    {
                        // Subtracting 1024 relies on Hidden being bit 1024 and on the check above
                        // that it is set; otherwise it would borrow from the other bits.
                        Flags = (TextFlags)((int)Flags - 1024);
                    }
                }
            }

            public CharacterData Category
            {
                get
                {
                    // CharacterData.Table is indexed directly by code point, so Character must
                    // fall within the table's length.
                    return CharacterData.Table[Character];
                }
            }

            /// <summary>
            /// Prints the character cast to one char, then the grow labels in a fixed order (EM,
            /// CS, WS, BIDI, BSLN, KRN, HS, GM) rather than bit order. For a with GrowFlags 6 this
            /// writes :grow EM,KRN, and trimming the last comma gives a:grow EM,KRN;.
            /// </summary>
            public override string ToString()
            {
                if (Character == 0)
                {
                    return "#EMPTY";
                }
                FormatBuilder builder = new FormatBuilder();
                builder.Append((char)Character);
                if (GrowFlags == 255)
                {
                    builder.Append(":grow ALL;");
                }
                else if (GrowFlags != 0)
                {
                    builder.Append(":grow ");
                    if ((GrowFlags & 2) != 0)
                    {
                        builder.Append("EM,");
                    }
                    if ((GrowFlags & 32) != 0)
                    {
                        builder.Append("CS,");
                    }
                    if ((GrowFlags & 16) != 0)
                    {
                        builder.Append("WS,");
                    }
                    if ((GrowFlags & 1) != 0)
                    {
                        builder.Append("BIDI,");
                    }
                    if ((GrowFlags & 8) != 0)
                    {
                        builder.Append("BSLN,");
                    }
                    if ((GrowFlags & 4) != 0)
                    {
                        builder.Append("KRN,");
                    }
                    if ((GrowFlags & 128) != 0)
                    {
                        builder.Append("HS,");
                    }
                    if ((GrowFlags & 64) != 0)
                    {
                        builder.Append("GM,");
                    }
                    // Drops the comma after the last label before the semicolon is added.
                    builder.Length -= 1;
                    builder.Append(";");
                }
                return builder.ToString();
            }
        }
    }
}
