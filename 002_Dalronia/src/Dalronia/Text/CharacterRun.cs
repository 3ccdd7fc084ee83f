using Dalronia.Fonts;

namespace Dalronia.Text
{
    /// <summary>
    /// Walks the characters of a text range of a <see cref="TextBuffer"/> (the buffer's Layout and
    /// TextRange.Characters): after each MoveNext it stands on the next element that has a glyph, so
    /// Format is the glyph layout (font and glyph) of that character.
    /// </summary>
    internal class CharacterRun
    {
        private readonly TextRange range;
        private readonly FilteredCursor cursor;

        internal CharacterRun(TextRange range, FilteredCursor cursor)
        {
            this.range = range;
            this.cursor = cursor;
        }

        public TextRange Range
        {
            get { return range; }
        }

        public FilteredCursor Cursor
        {
            get { return cursor; }
        }

        public GlyphLayout Format
        {
            get { return cursor.Style; }
        }

        public int Character
        {
            get { return cursor.Unicode; }
        }

        public void MoveTo(TextCursor position)
        {
            cursor.Set(position);
        }

        /// <summary>
        /// Moves to the next element before the range's end that has a glyph; elements without one
        /// (hidden or skipped characters) are passed over.
        /// </summary>
        public bool MoveNext()
        {
            while (cursor.MoveNext(range.EndCursor, 65535))
            {
                if (cursor.Style != null)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
