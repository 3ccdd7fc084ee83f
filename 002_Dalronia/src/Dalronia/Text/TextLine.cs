using System.Collections.Generic;
using Dalronia.Collections;

namespace Dalronia.Text
{
    /// <summary>
    /// A laid-out line: its runs (one per character) and the change lists (font sizes, kerning,
    /// spacings, scales, bidi levels). A list holds one entry per change; the run where an entry
    /// starts carries the list's bit in its ChangeMask.
    /// </summary>
    public partial class TextLine : IReferenceCounted
    {
        internal const int LevelChanged = 1;
        internal const int FontSizeChanged = 2;
        internal const int KerningChanged = 4;
        internal const int CharSpacingChanged = 8;
        internal const int BaselineShiftChanged = 16;
        internal const int WordSpacingChanged = 32;
        internal const int JustifyModeChanged = 64;
        internal const int HorizontalScaleChanged = 128;

        public ItemList<TextRun> Runs;
        public ItemList<double> FontSizes;
        public ItemList<double> Kernings;
        public ItemList<double> CharSpacings;
        public ItemList<double> BaselineShifts;
        public ItemList<double> WordSpacings;
        public ItemList<double> HorizontalScales;
        internal ItemList<JustifyMode> JustifyModes;
        public ItemList<int> LevelChanges;

        /// <summary>The cursors where the content elements laid out in this line start and end, by element id.</summary>
        internal BoundsMap<TextCursor> StartCursors = new BoundsMap<TextCursor>();
        internal BoundsMap<TextCursor> EndCursors = new BoundsMap<TextCursor>();

        /// <summary>Content elements waiting for the line to be built (created on first use).</summary>
        internal List<object> PendingElements;
        /// <summary>The page a field's line was built for (gen A; TextBuffer.UserData is its twin).</summary>
        internal object Page;

        /// <summary>
        /// The holders of the line (text elements of a page keep it); -1 once released by the last.
        /// </summary>
        private int refCount;

        public TextLine(ItemList<TextRun> runs)
        {
            Runs = runs;
        }

        public void AddRef()
        {
            if (refCount == -1) throw new System.ObjectDisposedException("TextLine");
            refCount++;
        }

        public void Release()
        {
            if (refCount != -1)
            {
                if (refCount == 0) throw new System.InvalidOperationException();
                refCount--;
                if (refCount == 0) refCount = -1;
            }
        }

        public int RefCount
        {
            get { return refCount; }
        }

        public ItemList<TextRun> Infos
        {
            get { return Runs; }
        }

        /// <summary>The position before the first run.</summary>
        public TextCursor GetStart()
        {
            return new TextCursor(-2, this);
        }

        public TextCursor GetFirstCursor()
        {
            return GetStart();
        }

        public TextCursor GetLastCursor()
        {
            return new TextCursor(Runs.LastIndex(), this);
        }

        /// <summary>
        /// The characters after start up to and including end, without the removed runs.
        /// </summary>
        public string ToString(int start, int end)
        {
            System.Text.StringBuilder builder = new System.Text.StringBuilder();
            int index = start;
            while (index != end && (index = Runs.NextIndex(index)) != -1)
            {
                if (!Runs.Items[index].IsRemoved)
                {
                    builder.Append(char.ConvertFromUtf32(Runs.Items[index].CodePoint));
                }
            }
            return builder.ToString();
        }

        public override string ToString()
        {
            return ToString(-2, Runs.LastIndex());
        }

        /// <summary>
        /// The entry of list in force at run index (before the first run: the first entry).
        /// </summary>
        internal T ValueAt<T>(ItemList<T> list, int bit, int index, T fallback)
        {
            if (list == null || list.Count == 0)
                return fallback;
            int entry = -1;
            int last = index < 0 ? Runs.FirstIndex() : index;
            for (int i = Runs.FirstIndex(); i != -1 && i <= last; i = Runs.NextIndex(i))
            {
                if ((Runs.Items[i].ChangeMask & bit) != 0)
                    entry++;
            }
            if (entry < 0)
                entry = 0;
            return list.Items[System.Math.Min(entry, list.Count - 1)];
        }

        /// <summary>
        /// Gives the runs after start up to and including end the value, then rebuilds the list
        /// and the runs' change bits so that the list holds one entry per change again.
        /// </summary>
        internal void SetValues<T>(ref ItemList<T> list, int bit, T value, int start, int end, T initial)
        {
            int count = Runs.Count;
            if (count == 0)
                return;
            T[] values = new T[count];
            T current = initial;
            int entry = -1;
            for (int i = 0; i < count; i++)
            {
                if (list != null && (Runs.Items[i].ChangeMask & bit) != 0 && entry + 1 < list.Count)
                    current = list.Items[++entry];
                values[i] = current;
            }
            int index = start;
            while (index != end && (index = Runs.NextIndex(index)) != -1)
            {
                values[index] = value;
            }
            EqualityComparer<T> comparer = EqualityComparer<T>.Default;
            ItemList<T> rebuilt = new ItemList<T>();
            for (int i = 0; i < count; i++)
            {
                if (i == 0 || !comparer.Equals(values[i], values[i - 1]))
                {
                    rebuilt.Add(values[i]);
                    Runs.Items[i].ChangeMask |= bit;
                }
                else
                {
                    Runs.Items[i].ChangeMask &= ~bit;
                }
            }
            list = rebuilt;
        }

        /// <summary>
        /// One character of the line.
        /// </summary>
        public partial struct TextRun
        {
            public int CodePoint;

            /// <summary>The bits of the change lists whose next entry starts at this run.</summary>
            public int ChangeMask;

            public int ResolvedType;

            internal TextOptions Flags;

            public TextRun(int codePoint) : this()
            {
                CodePoint = codePoint;
                ChangeMask = 0;
                ResolvedType = 0;
                IsRetained = false;
                Flags = TextOptions.None;
            }

            /// <summary>The run's option flags (the names other generations of the callers use).</summary>
            internal TextOptions Options
            {
                get { return Flags; }
                set { Flags = value; }
            }

            internal TextOptions BreakFlags
            {
                get { return Flags; }
                set { Flags = value; }
            }

            public int CharCode
            {
                get { return CodePoint; }
                set { CodePoint = value; }
            }

            /// <summary>The character table's entry of the run's code point (line-break, word and bidi classes,
            /// case and mirror deltas).</summary>
            internal CharacterInfo Category
            {
                get { return CharacterInfo.GetInfo(CodePoint); }
            }

            /// <summary>The bidi class of the code point (the table's flags: L = 0, LRE, LRO, R, AL, RLE, RLO, PDF,
            /// EN, ES, ET, AN, CS, NSM, BN, B, S, WS, ON = 18).</summary>
            internal int BidiType
            {
                get { return Category.flags; }
            }

            /// <summary>Whether a bidi control run stays in the line instead of being removed.</summary>
            public bool IsRetained;

            /// <summary>A run that takes part in the bidi resolution: one not removed.</summary>
            public bool IsCharacter
            {
                get { return !IsRemoved; }
            }

            public int Code
            {
                get { return CodePoint; }
            }

            public int Char
            {
                get { return CodePoint; }
            }

            public bool IsHidden
            {
                get { return IsRemoved; }
            }

            /// <summary>A run taken out of the line (collapsed white space, an ignored line feed, a bidi control): the Hidden flag.</summary>
            public bool IsRemoved
            {
                get { return (Flags & TextOptions.Hidden) != 0; }
                set { Flags = value ? Flags | TextOptions.Hidden : Flags & ~TextOptions.Hidden; }
            }

            /// <summary>A control run (a preserved line feed): the Break flag.</summary>
            public bool IsControl
            {
                get { return IsBreak; }
            }

            /// <summary>A run the line-break rules take as a space (the Space flag).</summary>
            public bool IsSpace
            {
                get { return (Flags & TextOptions.Space) != 0; }
            }

            /// <summary>A run the line layout collapsed (the Collapsed flag).</summary>
            public bool IsCollapsed
            {
                get { return (Flags & TextOptions.Collapsed) != 0; }
            }

            /// <summary>A preserved line feed: the Break flag (drawn as no glyph, it ends the line).</summary>
            public bool IsBreak
            {
                get { return (Flags & TextOptions.Break) != 0; }
                set { Flags = value ? Flags | TextOptions.Break : Flags & ~TextOptions.Break; }
            }
        }
    }

    /// <summary>How the runs of a line are justified.</summary>
    internal enum JustifyMode
    {
        Default
    }
}
