/*
 * Wraps a TextEnumerator so it can be moved within one TextRange and asked for the glyph layout,
 * flags and per-character line values at its current position. The movement calls pass the range's
 * end or start cursor to the enumerator as the bound. CloneCursor lets a caller save a position,
 * and SetCursor goes back to it. Every property reads the enumerator's state when it is called, so
 * each value follows the most recent move or SetCursor.
 */
namespace Dalronia.Text {
    using Dalronia.Fonts;
    using System;
    using GlyphLayout = Dalronia.Fonts.GlyphLayout;

    internal class TextCursorAdapter {

        /// <summary>
        /// The range whose start and end cursors bound every move this adapter makes.
        /// </summary>
        internal readonly TextRange source;
        private readonly TextEnumerator enumerator;


        internal TextCursorAdapter(TextRange source, TextEnumerator enumerator) {
            this.source = source;
            this.enumerator = enumerator;
        }

        public bool MoveNext() {
            // Steps forward with the range's end cursor as the bound and returns whatever the
            // enumerator reports.
            return this.enumerator.MoveNext(this.source.endCursor, 0x0FFFFFFF);
        }

        public bool MoveNextLine() {
            // Steps the enumerator backward, with the range's start cursor as the bound.
            return this.enumerator.MovePrevious(this.source.startCursor, 0x0FFFFFFF);
        }

        public TextCursor CloneCursor() {
            return this.enumerator.Clone();
        }

        public void SetCursor(TextCursor textCursor) {
            // A null cursor is rejected here, before it reaches the enumerator.
            if(object.ReferenceEquals((object)textCursor, (object)null)) {
                throw new ArgumentNullException("textCursor");
            } 
            this.enumerator.SetCursor(textCursor);
        }

        public GlyphLayout Style { 
            get {
                return enumerator.Current.Glyph;
            }
        }

        public TextOptions Flags { 
            get {
                return enumerator.Current.Flags;
            }
        }

        // Width .. Scale are the line's seven change lists at the cursor, in TextLine's order: font size, kerning,
        // char spacing, baseline shift, word spacing, justify mode, horizontal scale.
        public double Width { 
            get {
                return enumerator.FontSize;
            }
        }

        public double Height { 
            get {
                return enumerator.Kerning;
            }
        }

        public double X { 
            get {
                return enumerator.CharSpacing;
            }
        }

        public double Y { 
            get {
                return enumerator.BaselineShift;
            }
        }

        public double Baseline { 
            get {
                return enumerator.WordSpacing;
            }
        }

        public JustifyMode Bounds { 
            get {
                // Unlike the other values, the justify mode is looked up directly on the current
                // line at the current index, and falls back to JustifyMode.Default.
                return enumerator.Line.ValueAt(enumerator.Line.JustifyModes, TextLine.JustifyModeChanged, enumerator.Index, JustifyMode.Default);
            }
        }

        public double Scale {
            get { 
                return enumerator.HorizontalScale;
            }
        }

        public int Index { 
            get {
                return enumerator.Index;
            }
        }
    }
}
