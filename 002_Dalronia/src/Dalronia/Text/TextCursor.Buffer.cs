using Dalronia.Collections;
using Dalronia.Fonts;

namespace Dalronia.Text
{
    /// <summary>
    /// The TextBuffer half of the cursor: the index of an element (-2 before the first) and, for each
    /// of the buffer's run lists, the index of the entry in force there. An element whose GrowFlags
    /// carry a list's bit starts a new entry of that list (FilteredCursor.MoveNext steps them).
    /// </summary>
    public partial class TextCursor
    {
        internal TextBuffer buffer;
        internal int markerIndex = -2;      // Markers, bit 1
        internal int advanceIndex = -2;     // Advances (font size), bit 2
        internal int heightIndex = -2;      // Heights (kerning advance), bit 4
        internal int baselineIndex = -2;    // Baselines, bit 8
        internal int descentIndex = -2;     // Descents (word spacing), bit 16
        internal int leadingIndex = -2;     // Leadings (letter spacing), bit 32
        internal int styleIndex = -2;       // Styles (glyph direction), bit 64
        internal int spacingIndex = -2;     // Spacings (horizontal scale), bit 128

        internal TextCursor(TextBuffer buffer, int index)
        {
            this.index = index;
            this.buffer = buffer;
        }

        public TextBuffer Buffer
        {
            get { return buffer; }
        }

        /// <summary>
        /// The element index; -2 marks the cursor before the first element, whose values are the
        /// defaults.
        /// </summary>
        public int Status
        {
            get { return index; }
        }

        /// <summary>
        /// The buffer element at the cursor.
        /// </summary>
        public TextBuffer.TextElement Element
        {
            get { return buffer.Elements.Items[index]; }
        }

        public TextBuffer.TextElement Character
        {
            get { return Element; }
        }

        public TextBuffer.TextElement Current
        {
            get { return Element; }
        }

        public GlyphLayout Style
        {
            get { return line != null ? line.Runs.Items[index].Glyph : Element.Style; }
        }

        public int Unicode
        {
            get { return Element.Character; }
        }

        /// <summary>
        /// The kerning advance (in em) in force at the cursor (the Heights list, bit 4).
        /// </summary>
        public double Advance
        {
            get { return BufferValue(4, 0d); }
        }

        public double Scale
        {
            get { return HorizontalScale; }
        }

        public Dalronia.Formatting.Layout.Direction Offset
        {
            get { return buffer == null || buffer.Styles == null || styleIndex < 0 ? null : buffer.Styles.Items[styleIndex]; }
        }

        partial void SetBufferPosition(TextCursor source)
        {
            buffer = source.buffer;
            markerIndex = source.markerIndex;
            advanceIndex = source.advanceIndex;
            heightIndex = source.heightIndex;
            baselineIndex = source.baselineIndex;
            descentIndex = source.descentIndex;
            leadingIndex = source.leadingIndex;
            styleIndex = source.styleIndex;
            spacingIndex = source.spacingIndex;
        }

        partial void ReadBufferValue(int bit, ref double value)
        {
            if (buffer == null)
            {
                return;
            }
            switch (bit)
            {
                case 2:
                    Read(buffer.Advances, advanceIndex, ref value);
                    break;
                case 4:
                    Read(buffer.Heights, heightIndex, ref value);
                    break;
                case 8:
                    Read(buffer.Baselines, baselineIndex, ref value);
                    break;
                case 16:
                    Read(buffer.Descents, descentIndex, ref value);
                    break;
                case 32:
                    Read(buffer.Leadings, leadingIndex, ref value);
                    break;
                case 128:
                    Read(buffer.Spacings, spacingIndex, ref value);
                    break;
            }
        }

        /// <summary>
        /// The bidi level: the Markers list's entry (bit 1) where the buffer has that list, else the
        /// level kept in the element's flags (TextElement.Level).
        /// </summary>
        partial void ReadBufferLevel(ref int level)
        {
            if (buffer == null)
            {
                return;
            }
            if (buffer.Markers != null && markerIndex >= 0)
            {
                level = buffer.Markers.Items[markerIndex];
            }
            else if (index >= 0)
            {
                level = Element.Level;
            }
        }

        partial void WriteBufferLevel(int level)
        {
            if (buffer != null && index >= 0)
            {
                buffer.Elements.Items[index].Level = level;
            }
        }

        /// <summary>
        /// The buffer twin of TextLine.SetValues: value over the elements after start up to and
        /// including end in the run list with the GrowFlags bit (16 word spacing, 32 letter spacing,
        /// 128 horizontal scale). The list is built anew, an entry where the value changes, the
        /// elements' bits with it; start and end then count their index into it anew.
        /// </summary>
        internal static void SetBufferValues(int bit, double value, TextCursor start, TextCursor end, double initial)
        {
            TextBuffer buffer = start.buffer;
            int count = buffer.Elements.Count;
            if (count == 0)
            {
                return;
            }
            GrowableList<double> list = bit == 16 ? buffer.Descents : bit == 32 ? buffer.Leadings : buffer.Spacings;
            double[] values = new double[count];
            double current = initial;
            int entry = -1;
            for (int i = 0; i < count; i++)
            {
                if (list != null && (buffer.Elements.Items[i].GrowFlags & bit) != 0 && entry + 1 < list.Count)
                {
                    current = list.Items[++entry];
                }
                values[i] = current;
            }
            int index = start.index;
            while (index != end.index && (index = buffer.Elements.NextIndex(index)) != -1)
            {
                values[index] = value;
            }
            GrowableList<double> rebuilt = new GrowableList<double>();
            for (int i = 0; i < count; i++)
            {
                if (i == 0 || values[i] != values[i - 1])
                {
                    rebuilt.Add(values[i]);
                    buffer.Elements.Items[i].GrowFlags |= bit;
                }
                else
                {
                    buffer.Elements.Items[i].GrowFlags &= ~bit;
                }
            }
            if (bit == 16)
            {
                buffer.Descents = rebuilt;
            }
            else if (bit == 32)
            {
                buffer.Leadings = rebuilt;
            }
            else
            {
                buffer.Spacings = rebuilt;
            }
            start.RecountBufferIndex(bit);
            end.RecountBufferIndex(bit);
        }

        /// <summary>
        /// The index of the entry in force at the cursor in the list with the GrowFlags bit: one
        /// less than the elements up to the cursor that carry the bit (-2 before the first).
        /// </summary>
        private void RecountBufferIndex(int bit)
        {
            int at = -2;
            for (int i = 0; i <= index && i < buffer.Elements.Count; i++)
            {
                if ((buffer.Elements.Items[i].GrowFlags & bit) != 0)
                {
                    at = at < 0 ? 0 : at + 1;
                }
            }
            if (bit == 16)
            {
                descentIndex = at;
            }
            else if (bit == 32)
            {
                leadingIndex = at;
            }
            else
            {
                spacingIndex = at;
            }
        }

        private static void Read(GrowableList<double> list, int at, ref double value)
        {
            if (list != null && at >= 0)
            {
                value = list.Items[at];
            }
        }
    }
}
