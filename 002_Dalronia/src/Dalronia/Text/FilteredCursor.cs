using System;
using System.Runtime.CompilerServices;

using Dalronia.Drawing.Layout;

namespace Dalronia.Text
{
    /// <summary>
    /// Represents a cursor for dynamic modifying text data.
    /// </summary>
    public class FilteredCursor : TextCursor
    {
        /// <summary>
        /// Creates instance of this class.
        /// </summary>
        /// <param name="source">cursor, used to initialize new instance.</param>
        public FilteredCursor(TextCursor source) : base(source) {}

        /// <summary>
        /// Moves cursor to next position.
        /// </summary>
        /// <param name="end">exclusive boundary cursor, determines end of move operation</param>
        /// <param name="mask">modifications</param>
        public bool MoveNext(TextCursor end, int mask) {
            // The end cursor is exclusive. Reaching its position stops the move without advancing.
            if (!ReferenceEquals(end, null) && index == end.index)
                return false;

            index = buffer.Elements.NextIndex(index);
            // Running off the data when an end was given means the cursor had already passed that
            // end, which is treated as an error rather than a normal stop.
            if (index == -1) {
                if (!ReferenceEquals(end, null))
                    throw new InvalidOperationException("Cursor is after end position.");
                else
                    return false;
            }

            // The flags on the new position mark which property lists change there. Only those
            // selected by the mask advance their own index; the others stay where they are.
            int modi = mask & buffer.Elements.Items[index].GrowFlags;
            if (modi != 0) {
                // Each bit is cleared once handled, so the later checks are skipped as soon as no
                // bits remain. The flags are 4 Heights, 2 Advances, 16 Descents, 32 Leadings, 8
                // Baselines, 1 Markers, 64 Styles and 128 Spacings.
                if ((modi & 4) != 0) {
                    heightIndex = buffer.Heights.NextIndex(heightIndex);
                    modi = modi ^ 4;
                }
                if (modi != 0) {
                    if ((modi & 2) != 0) {
                        advanceIndex = buffer.Advances.NextIndex(advanceIndex);
                        modi = modi ^ 2;
                    }
                    if ((modi & 16) != 0) {
                        descentIndex = buffer.Descents.NextIndex(descentIndex);
                        modi = modi ^ 16;
                    }
                    if ((modi & 32) != 0) {
                        leadingIndex = buffer.Leadings.NextIndex(leadingIndex);
                        modi = modi ^ 32;
                    }
                    if (modi != 0) {
                        if ((modi & 8) != 0)
                            baselineIndex = buffer.Baselines.NextIndex(baselineIndex);
                        if ((modi & 1) != 0)
                            markerIndex = buffer.Markers.NextIndex(markerIndex);
                        if ((modi & 64) != 0)
                            styleIndex = buffer.Styles.NextIndex(styleIndex);
                        if ((modi & 128) != 0)
                            spacingIndex = buffer.Spacings.NextIndex(spacingIndex);
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Moves cursor to previous position.
        /// </summary>
        /// <param name="start">exclusive boundary cursor, determines end of move operation</param>
        /// <param name="mask">modifications</param>
        public bool MovePrevious(TextCursor start, int mask) {
            if (!ReferenceEquals(start, null) && index == start.index)
                return false;

            // The flags are taken from the position being left, not the one arrived at, since a
            // change that begins at a position has to be undone when stepping back over it. With
            // no current position, every masked list steps back.
            int modi = mask;
            if (index != -1)
                modi = buffer.Elements.Items[index].GrowFlags & mask;

            index = buffer.Elements.PreviousIndex(index);
            // Running off the data when a start was given means the cursor was already before that
            // start.
            if (index == -1) {
                if (!ReferenceEquals(start, null))
                    throw new InvalidOperationException("Cursor is before start position.");
                else
                    return false;
            }

            if (modi != 0) {
                if ((modi & 4) != 0) {
                    heightIndex = buffer.Heights.PreviousIndex(heightIndex);
                    modi = modi ^ 4;
                }
                if (modi != 0) {
                    if ((modi & 2) != 0) {
                        advanceIndex = buffer.Advances.PreviousIndex(advanceIndex);
                        modi = modi ^ 2;
                    }
                    if ((modi & 16) != 0) {
                        descentIndex = buffer.Descents.PreviousIndex(descentIndex);
                        modi = modi ^ 16;
                    }
                    if ((modi & 32) != 0) {
                        leadingIndex = buffer.Leadings.PreviousIndex(leadingIndex);
                        modi = modi ^ 32;
                    }
                    if (modi != 0) {
                        if ((modi & 8) != 0)
                            baselineIndex = buffer.Baselines.PreviousIndex(baselineIndex);
                        if ((modi & 1) != 0)
                            markerIndex = buffer.Markers.PreviousIndex(markerIndex);
                        if ((modi & 64) != 0)
                            styleIndex = buffer.Styles.PreviousIndex(styleIndex);
                        if ((modi & 128) != 0)
                            spacingIndex = buffer.Spacings.PreviousIndex(spacingIndex);
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Sets this cursor equals to another one.
        /// </summary>
        /// <param name="cursor">cursor to set</param>
        public void SetTo(TextCursor cursor) {
            if (ReferenceEquals(cursor, null))
                throw new ArgumentNullException("cursor");
            // Indexes are only meaningful within a single text data, so copying a cursor from
            // other data is refused.
            if (!ReferenceEquals(buffer, cursor.buffer))
                throw new InvalidOperationException("Target cursor belongs to different text data.");

            base.Set(cursor);
        }

        /// <summary>
        /// Gets modification flags of the current position.
        /// </summary>
        public int Categories { get { return buffer.Elements.Items[index].GrowFlags; } }
    }
}
