using System;

namespace Dalronia.Text
{
    /// <summary>
    /// A cursor that walks the runs of its line.
    /// </summary>
    public class TextEnumerator : TextCursor
    {
        public TextEnumerator(TextCursor cursor) : base(cursor)
        {
        }

        /// <summary>
        /// Moves to the next run. The end cursor is inclusive: standing on it, the move stops.
        /// The mask names the change lists a caller follows; the values are read per position.
        /// </summary>
        public bool MoveNext(TextCursor end, int mask)
        {
            if (!ReferenceEquals(end, null) && index == end.index)
                return false;
            int next = line.Runs.NextIndex(index);
            if (next == -1)
            {
                if (!ReferenceEquals(end, null))
                    throw new InvalidOperationException("Cursor is after end position.");
                return false;
            }
            index = next;
            return true;
        }

        /// <summary>
        /// Moves to the previous run; from the first run to the position before it (-2).
        /// </summary>
        public bool MovePrevious(TextCursor start, int mask)
        {
            if (!ReferenceEquals(start, null) && index == start.index)
                return false;
            if (index < 0)
            {
                if (!ReferenceEquals(start, null))
                    throw new InvalidOperationException("Cursor is before start position.");
                return false;
            }
            index = index == 0 ? -2 : index - 1;
            return true;
        }

        public bool StepBack(TextCursor start, int mask)
        {
            return MovePrevious(start, mask);
        }

        public void MoveTo(TextCursor cursor)
        {
            Set(cursor);
        }

        public void SetCursor(TextCursor cursor)
        {
            Set(cursor);
        }

        public void SetPosition(TextCursor cursor)
        {
            Set(cursor);
        }

        public TextLine.TextRun Current
        {
            get { return line.Runs.Items[index]; }
        }

        public TextLine.TextRun CurrentRun
        {
            get { return line.Runs.Items[index]; }
        }

        public TextLine.TextRun Run
        {
            get { return line.Runs.Items[index]; }
        }

        public int ResolvedType
        {
            get { return line.Runs.Items[index].ResolvedType; }
            set { line.Runs.Items[index].ResolvedType = value; }
        }

        public TextLine Glyphs
        {
            get { return line; }
        }
    }
}
