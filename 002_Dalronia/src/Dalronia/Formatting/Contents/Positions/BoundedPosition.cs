/*
 * Tracks progress through a span of text between a fixed start cursor and a fixed end cursor,
 * using a movable current cursor wrapped in a filter. Progress is judged by index alone. The
 * position has content once the current cursor has moved off the start, and it is complete when
 * that cursor reaches the end. Append and Next are not supported, so only Apply moves the current
 * cursor.
 */
using System;

using Dalronia.Text;
using Dalronia.Publisher;
using Dalronia.Collections;
using Dalronia.Core.Codes;
using Dalronia.Xml;

namespace Dalronia.Formatting.Contents.Positions
{
	using FieldMarker = Dalronia.CodeMarkers.TrackedAttribute;
	using Children = Dalronia.CodeMarkers.UntrackedAttribute;
	public class BoundedPosition : Position
	{
		[FieldMarker]internal readonly TextCursor startPosition;
		[FieldMarker]internal readonly TextCursor endPosition;
		[FieldMarker]internal readonly FilteredCursor currentRange;

		// ---------------
		public BoundedPosition ([FieldMarker] ContentElement element, [FieldMarker] TextCursor start, [FieldMarker] TextCursor end, [Children] TextCursor current) : base (element)
		{
			startPosition = start;
			endPosition = end;
			// A null current cursor starts at start, so a new position has no content yet.
			currentRange = new FilteredCursor (current != null ? current : start);
		}

		public override bool HasContent
		{
			get { return startPosition.Index != currentRange.Index; }
		}

		public override bool IsComplete 
		{
			get { return endPosition.Index == currentRange.Index; }
		}

		public override void Append(Position next)
		{
			throw new InvalidOperationException ();
		}

		public override void Apply(Position other)
		{
			if (other != null)
			{
				// Takes over the other position's current cursor, so other must be a
				// BoundedPosition or the cast throws. A null argument jumps straight to the end,
				// which makes IsComplete true.
				currentRange.SetTo (((BoundedPosition)other).currentRange);
				return;
			}
			currentRange.SetTo (endPosition);
		}

		public override Position Clone()
		{
			// The clone shares the start and end cursors and gets a new filtered cursor built from
			// this one's current range.
			return new BoundedPosition (element, startPosition, endPosition, currentRange);
		}

		public override bool Overlaps(Position other)
		{
			// The other position is ignored: any position that has not yet reached its end reports
			// an overlap.
			return ! IsComplete;
		}

		public override Position Next(Position next, out Position remainder, LayoutState state)
		{
			throw new InvalidOperationException ();
		}
	}
}
