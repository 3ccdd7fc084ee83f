namespace Dalronia.Text
{
    using GlyphLayout = Dalronia.Fonts.GlyphLayout;

    /// <summary>
    /// The parts of the line that need the font layer: the glyph of each run and the line's cursor adapter.
    /// </summary>
    public partial class TextLine
    {
        private TextCursorAdapter adapter;

        /// <summary>
        /// The line's single adapter, bounded by the whole line; TextRange.Segments sets its cursor to the
        /// range's start, so two ranges of one line enumerated at once move the same cursor.
        /// </summary>
        internal TextCursorAdapter Adapter
        {
            get
            {
                if (adapter == null)
                    adapter = new TextCursorAdapter(new TextRange(GetStart(), GetLastCursor()), new TextEnumerator(GetStart()));
                return adapter;
            }
        }

        public partial struct TextRun
        {
            /// <summary>The glyph the run is drawn with (its font and glyph index), set when fonts are chosen.</summary>
            internal GlyphLayout Glyph;

            /// <summary>The run's glyph under the names the layout boxes read its font by (Format.Font, FontInfo.Font).</summary>
            internal GlyphLayout Format
            {
                get { return Glyph; }
            }

            internal GlyphLayout FontInfo
            {
                get { return Glyph; }
            }
        }
    }
}
