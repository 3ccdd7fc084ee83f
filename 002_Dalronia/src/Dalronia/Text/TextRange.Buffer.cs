using System.Collections.Generic;

namespace Dalronia.Text
{
    /// <summary>
    /// The names the writers give a range of a <see cref="TextBuffer"/> (Start/End, start/end,
    /// Cursor, Characters); the range itself is TextRange.Cursors.cs's startCursor/endCursor.
    /// </summary>
    internal partial struct TextRange
    {
        public TextCursor Start
        {
            get { return startCursor; }
        }

        public TextCursor End
        {
            get { return endCursor; }
        }

        internal TextCursor start
        {
            get { return startCursor; }
        }

        internal TextCursor end
        {
            get { return endCursor; }
        }

        public TextCursor Cursor
        {
            get { return startCursor; }
        }

        /// <summary>
        /// The characters of the range that have a glyph, each enumeration with its own cursor.
        /// </summary>
        public IEnumerable<CharacterRun> Characters
        {
            get
            {
                CharacterRun run = new CharacterRun(this, new FilteredCursor(startCursor));
                while (run.MoveNext())
                {
                    yield return run;
                }
            }
        }
    }
}
