/*
 * A pair of cursors into a text buffer that gives the range's text, tells whether it is empty and
 * walks it character by character. Characters moves the buffer's iterator to the start cursor and
 * wraps it in an enumerator.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Dalronia.Collections;

namespace Dalronia.Text
{
    public struct TextRange
    {
        internal TextCursor start;
        internal TextCursor end;

        public TextRange(TextCursor start, TextCursor end)
        {
            this.start = start;
            this.end = end;
        }

        public IEnumerable<LayoutResult> Characters
        {
            get
            {
                start.Buffer.Iterator.MoveTo(start);
                return new EnumerableWrapper<LayoutResult>(new TextRangeEnumerator(start.Buffer.Iterator));
            }
        }

        public TextCursor Start
        {
            get { return start; }
        }

        public TextCursor End
        {
            get { return end; }
        }

        /// <summary>
        /// Compares only offsets; ToString and TryAdvance likewise use start's buffer for both
        /// ends.
        /// </summary>
        public bool IsEmpty
        {
            get { return start.Offset == end.Offset; }
        }

        /// <summary>
        /// Moves offset to the buffer index's next position. It returns false without moving when
        /// the range is empty or offset already equals the end offset.
        /// </summary>
        public bool TryAdvance(ref int offset)
        {
            if (IsEmpty)
            {
                return false;
            }
            if (offset == end.Offset)
            {
                return false;
            }
            offset = start.Buffer.Index.Next(offset);
            return true;
        }

        public override string ToString()
        {
            return start.Buffer.ToString(start.Offset, end.Offset);
        }

        /// <summary>
        /// Current is the iterator itself, not a snapshot, so a value kept from an earlier step
        /// changes as MoveNext advances. Reset moves it back to the start of the iterator's range.
        /// </summary>
        public struct TextRangeEnumerator : IEnumerator<LayoutResult>, IDisposable, IEnumerator
        {
            private readonly LayoutResult iterator;

            internal TextRangeEnumerator(LayoutResult iterator)
            {
                this.iterator = iterator;
            }

            public LayoutResult Current
            {
                get { return iterator; }
            }

            void IDisposable.Dispose()
            {
            }

            public bool MoveNext()
            {
                return iterator.MoveNext();
            }

            public void Reset()
            {
                iterator.MoveTo(iterator.Range.start);
            }

            object IEnumerator.Current
            {
                get { return iterator; }
            }
        }
    }
}
