namespace Dalronia.Text
{
    /// <summary>
    /// A position in a <see cref="TextLine"/>: the index of a run, or -2 before the first run. The
    /// value of each of the line's change lists at the position is the entry selected by counting
    /// the runs, up to the position, whose ChangeMask carries that list's bit.
    /// A cursor of a TextBuffer (line null) reads its values from the buffer's run lists
    /// (TextCursor.Buffer.cs).
    /// </summary>
    public partial class TextCursor
    {
        internal TextLine line;
        internal int index;

        public TextCursor(int index, TextLine line)
        {
            this.index = index;
            this.line = line;
        }

        public TextCursor(TextCursor source)
        {
            Set(source);
        }

        public int Index
        {
            get { return index; }
        }

        public TextLine Line
        {
            get { return line; }
        }

        public TextCursor Clone()
        {
            return new TextCursor(this);
        }

        public void Set(TextCursor source)
        {
            line = source.line;
            index = source.index;
            SetBufferPosition(source);
        }

        partial void SetBufferPosition(TextCursor source);

        /// <summary>
        /// The value of the buffer's run list with the given GrowFlags bit at a buffer cursor; value
        /// keeps the default it comes with when there is none.
        /// </summary>
        partial void ReadBufferValue(int bit, ref double value);

        partial void ReadBufferLevel(ref int level);

        partial void WriteBufferLevel(int level);

        private double BufferValue(int bit, double defaultValue)
        {
            double value = defaultValue;
            ReadBufferValue(bit, ref value);
            return value;
        }

        /// <summary>
        /// Stores a copy of value in target (the slot of a cursor that layout keeps), so the slot
        /// stays where it is when value moves on.
        /// </summary>
        public static void Set(ref TextCursor target, TextCursor value)
        {
            target = value == null ? null : new TextCursor(value);
        }

        public double FontSize
        {
            get { return line == null ? BufferValue(2, 0d) : line.ValueAt(line.FontSizes, TextLine.FontSizeChanged, index, 0d); }
        }

        public double Kerning
        {
            get { return line == null ? BufferValue(4, 0d) : line.ValueAt(line.Kernings, TextLine.KerningChanged, index, 0d); }
        }

        public double CharSpacing
        {
            get { return line == null ? BufferValue(32, 0d) : line.ValueAt(line.CharSpacings, TextLine.CharSpacingChanged, index, 0d); }
        }

        public double LetterSpacing
        {
            get { return CharSpacing; }
        }

        public double BaselineShift
        {
            get { return line == null ? BufferValue(8, 0d) : line.ValueAt(line.BaselineShifts, TextLine.BaselineShiftChanged, index, 0d); }
        }

        public double WordSpacing
        {
            get { return line == null ? BufferValue(16, 0d) : line.ValueAt(line.WordSpacings, TextLine.WordSpacingChanged, index, 0d); }
        }

        public double HorizontalScale
        {
            get { return line == null ? BufferValue(128, 1d) : line.ValueAt(line.HorizontalScales, TextLine.HorizontalScaleChanged, index, 1d); }
        }

        public int Level
        {
            get
            {
                if (line == null)
                {
                    int level = 0;
                    ReadBufferLevel(ref level);
                    return level;
                }
                return line.ValueAt(line.LevelChanges, TextLine.LevelChanged, index, 0);
            }
            set
            {
                // The bidi level of the one position (the bidi resolution of Unicode.cs marks each
                // position it resolves).
                if (line == null)
                {
                    WriteBufferLevel(value);
                    return;
                }
                line.SetValues(ref line.LevelChanges, TextLine.LevelChanged, value, index <= 0 ? -2 : index - 1, index, 0);
            }
        }

        /// <summary>
        /// The word spacing of the runs after start up to and including end (of a TextBuffer's
        /// elements for a buffer cursor, TextCursor.Buffer.cs).
        /// </summary>
        public static void SetWordSpacing(double value, TextCursor start, TextCursor end)
        {
            if (start.line == null)
            {
                SetBufferValues(16, value, start, end, 0d);
                return;
            }
            start.line.SetValues(ref start.line.WordSpacings, TextLine.WordSpacingChanged, value, start.index, end.index, 0d);
        }

        public static void ResetWordSpacing(TextCursor start, TextCursor end)
        {
            SetWordSpacing(0d, start, end);
        }

        public static void ClearWordSpacing(TextCursor start, TextCursor end)
        {
            SetWordSpacing(0d, start, end);
        }

        public static void SetCharSpacing(double value, TextCursor start, TextCursor end)
        {
            if (start.line == null)
            {
                SetBufferValues(32, value, start, end, 0d);
                return;
            }
            start.line.SetValues(ref start.line.CharSpacings, TextLine.CharSpacingChanged, value, start.index, end.index, 0d);
        }

        public static void SetLetterSpacing(double value, TextCursor start, TextCursor end)
        {
            SetCharSpacing(value, start, end);
        }

        public static void SetCharacterSpacing(double value, TextCursor start, TextCursor end)
        {
            SetCharSpacing(value, start, end);
        }

        public static void ResetCharSpacing(TextCursor start, TextCursor end)
        {
            SetCharSpacing(0d, start, end);
        }

        public static void ClearCharSpacing(TextCursor start, TextCursor end)
        {
            SetCharSpacing(0d, start, end);
        }

        public static void SetHorizontalScale(double value, TextCursor start, TextCursor end)
        {
            if (start.line == null)
            {
                SetBufferValues(128, value, start, end, 1d);
                return;
            }
            start.line.SetValues(ref start.line.HorizontalScales, TextLine.HorizontalScaleChanged, value, start.index, end.index, 1d);
        }
    }
}
