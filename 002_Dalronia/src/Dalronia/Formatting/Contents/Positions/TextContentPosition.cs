/*
 * Tracks a reading position inside one text range of a content element: start and end bound the
 * range, and a TextEnumerator walks between them. The cursor lies at the end once its index equals
 * end's. Moving with no target jumps to the end, and moving to another text position takes over
 * that position's cursor. InsertBefore and Next always throw.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Dalronia.CodeMarkers;
using Dalronia.Text;

namespace Dalronia.Formatting.Contents.Positions
{
	using ContentElement = Dalronia.Formatting.Contents.Fo.ContentElement;
	using LayoutState = Dalronia.Formatting.ContextState;
	using BufferAttribute = Dalronia.CodeMarkers.TrackedAttribute;
	using IncludeAttribute = Dalronia.CodeMarkers.UntrackedAttribute;
    [SuppressMessage("ReSharper", "MemberCanBePrivate.Global")]
    internal class TextContentPosition: Fo.ContentPosition
    {
        [BufferAttribute]
        internal readonly TextCursor start;
        [BufferAttribute]
        internal readonly TextCursor end;
        [BufferAttribute]
        internal readonly TextEnumerator cursor;

        public TextContentPosition([BufferAttribute] ContentElement element, [BufferAttribute] TextCursor start, [BufferAttribute] TextCursor end, [IncludeAttribute] TextCursor current = null)
            : base(element)
        {
            this.start = start;
            this.end = end;
            // Without an explicit current cursor, reading begins at start.
            cursor = new TextEnumerator(current ?? start);
        }

        public override bool IsAtStart
        {
            get
            {
                return start.Index != cursor.Index;
            }
        }

        public override bool IsAtEnd
        {
            get
            {
                return end.Index == cursor.Index;
            }
        }

        public override void InsertBefore(Fo.ContentPosition other)
        {
            throw new InvalidOperationException();
        }

        public override void MoveTo(Fo.ContentPosition target = null)
        {
            if (target != null)
                cursor.MoveTo(((TextContentPosition)target).cursor);
            else
                cursor.MoveTo(end);
        }

        public override Fo.ContentPosition Clone()
        {
            // The clone shares start and end but gets a new TextEnumerator built from the current
            // cursor.
            return new TextContentPosition(Element, start, end, cursor);
        }

        public override bool HasContentAhead(Fo.ContentPosition other)
        {
            // The other position is ignored, so content counts as ahead whenever the cursor has
            // not reached end.
            return !IsAtEnd;
        }

        public override Fo.ContentPosition Next(Fo.ContentPosition other, out Fo.ContentPosition next, LayoutState context)
        {
            throw new InvalidOperationException();
        }

        public override string ToString()
        {
            return string.Format("TextCP: '{0}' : '{1}'", Element, cursor.Current);
        }
    }
}
