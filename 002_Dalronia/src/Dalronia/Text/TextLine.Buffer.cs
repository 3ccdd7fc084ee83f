using Dalronia.Collections;

namespace Dalronia.Text
{
    /// <summary>
    /// A line's runs as the page writers read text: the engine's graphics and writers (the ALT,
    /// PDF and GDI+ writers) walk a TextBuffer's elements with FilteredCursor, while the box
    /// layout (gen A) builds and spaces a TextLine. The runs of a range are copied into a buffer of
    /// their own when they are drawn: one element per run (its code point and glyph; a removed run,
    /// a preserved line feed and a run without glyph are hidden), and each value the line keeps in
    /// a change list (font size, kerning, baseline shift, word and letter spacing, horizontal
    /// scale, bidi level) in the buffer's run list with the same meaning, an entry where the value
    /// changes, the element's GrowFlags bit with it (as TextLayout builds its buffer).
    /// </summary>
    public partial class TextLine
    {
        /// <summary>
        /// The runs after first up to and including last (the range a layout box draws) as a range
        /// of a new buffer. The values are read at the time of the call, so the spacings a box sets
        /// on its part of the line just before it draws are the ones written.
        /// </summary>
        internal static TextRange ToBufferRange(TextCursor first, TextCursor last)
        {
            TextLine line = first.Line;
            GrowableList<TextBuffer.TextElement> elements = new GrowableList<TextBuffer.TextElement>();
            GrowableList<double> advances = new GrowableList<double>();
            GrowableList<double> heights = new GrowableList<double>();
            GrowableList<double> baselines = new GrowableList<double>();
            GrowableList<double> descents = new GrowableList<double>();
            GrowableList<double> leadings = new GrowableList<double>();
            GrowableList<double> spacings = new GrowableList<double>();
            GrowableList<int> markers = new GrowableList<int>();
            GrowableList<Dalronia.Formatting.Layout.Direction> styles = new GrowableList<Dalronia.Formatting.Layout.Direction>();

            int index = first.Index;
            while (index != last.Index && (index = line.Runs.NextIndex(index)) != -1)
            {
                TextRun run = line.Runs.Items[index];
                TextCursor at = new TextCursor(index, line);
                TextFlags flags = TextFlags.None;
                if (run.IsRemoved || run.IsBreak || run.Glyph == null)
                {
                    flags = TextFlags.Hidden;
                }
                TextBuffer.TextElement element = new TextBuffer.TextElement(run.CodePoint, run.Glyph, flags);
                int level = at.Level;
                element.Level = level;
                int grow = 0;
                grow |= Append(markers, level, TextBuffer.GrowBidi);
                grow |= Append(advances, at.FontSize, TextBuffer.GrowEmphasis);
                grow |= Append(heights, at.Kerning, TextBuffer.GrowKerning);
                grow |= Append(baselines, at.BaselineShift, TextBuffer.GrowBaseline);
                grow |= Append(descents, at.WordSpacing, TextBuffer.GrowWordSpacing);
                grow |= Append(leadings, at.CharSpacing, TextBuffer.GrowCharSpacing);
                grow |= Append(spacings, at.HorizontalScale, TextBuffer.GrowHorizontalScale);
                if (styles.Count == 0)
                {
                    styles.Add(Dalronia.Formatting.Layout.Direction.Default);
                    grow |= TextBuffer.GrowGlyphMargin;
                }
                element.GrowFlags = grow;
                elements.Add(element);
            }

            if (elements.Count == 0)
            {
                TextBuffer empty = new TextBuffer();
                return new TextRange(empty.CreateStartCursor(), empty.CreateStartCursor());
            }
            TextBuffer buffer = new TextBuffer(elements, advances, baselines, heights, descents, leadings, markers, styles, spacings);
            return new TextRange(buffer.CreateStartCursor(), buffer.CreateEndCursor());
        }

        /// <summary>
        /// Adds value to the run list when it differs from the list's last entry (or the list is
        /// empty) and gives the element's GrowFlags bit for it, else 0.
        /// </summary>
        private static int Append<T>(GrowableList<T> list, T value, int bit)
        {
            if (list.Count != 0 && System.Collections.Generic.EqualityComparer<T>.Default.Equals(list.Items[list.LastIndex()], value))
            {
                return 0;
            }
            list.Add(value);
            return bit;
        }
    }
}
