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
            if (!ReferenceEquals(end, null) && position == end.position)
                return false;

            position = data.Positions.GetNext(position);
            // Running off the data when an end was given means the cursor had already passed that
            // end, which is treated as an error rather than a normal stop.
            if (position == -1) {
                if (!ReferenceEquals(end, null))
                    throw new InvalidOperationException("Cursor is after end position.");
                else
                    return false;
            }

            // The flags on the new position mark which property lists change there. Only those
            // selected by the mask advance their own index; the others stay where they are.
            int modi = mask & data.Positions.Items[position].Flags;
            if (modi != 0) {
                // Each bit is cleared once handled, so the later checks are skipped as soon as no
                // bits remain. The flags are 4 run, 2 font, 16 color, 32 background, 8 link, 1
                // paragraph, 64 language and 128 anchor.
                if ((modi & 4) != 0) {
                    runIndex = data.Runs.GetNext(runIndex);
                    modi = modi ^ 4;
                }
                if (modi != 0) {
                    if ((modi & 2) != 0) {
                        fontIndex = data.Fonts.GetNext(fontIndex);
                        modi = modi ^ 2;
                    }
                    if ((modi & 16) != 0) {
                        colorIndex = data.Colors.GetNext(colorIndex);
                        modi = modi ^ 16;
                    }
                    if ((modi & 32) != 0) {
                        backgroundIndex = data.Backgrounds.GetNext(backgroundIndex);
                        modi = modi ^ 32;
                    }
                    if (modi != 0) {
                        if ((modi & 8) != 0)
                            linkIndex = data.Links.GetNext(linkIndex);
                        if ((modi & 1) != 0)
                            paragraphIndex = data.Paragraphs.GetNext(paragraphIndex);
                        if ((modi & 64) != 0)
                            languageIndex = data.Languages.GetNext(languageIndex);
                        if ((modi & 128) != 0)
                            anchorIndex = data.Anchors.GetNext(anchorIndex);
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
            if (!ReferenceEquals(start, null) && position == start.position)
                return false;

            // The flags are taken from the position being left, not the one arrived at, since a
            // change that begins at a position has to be undone when stepping back over it. With
            // no current position, every masked list steps back.
            int modi = mask;
            if (position != -1)
                modi = data.Positions.Items[position].Flags & mask;

            position = data.Positions.GetPreviousPosition(position);
            // Running off the data when a start was given means the cursor was already before that
            // start.
            if (position == -1) {
                if (!ReferenceEquals(start, null))
                    throw new InvalidOperationException("Cursor is before start position.");
                else
                    return false;
            }

            if (modi != 0) {
                if ((modi & 4) != 0) {
                    runIndex = data.Runs.GetPrevious(runIndex);
                    modi = modi ^ 4;
                }
                if (modi != 0) {
                    if ((modi & 2) != 0) {
                        fontIndex = data.Fonts.GetPrevious(fontIndex);
                        modi = modi ^ 2;
                    }
                    if ((modi & 16) != 0) {
                        colorIndex = data.Colors.GetPrevious(colorIndex);
                        modi = modi ^ 16;
                    }
                    if ((modi & 32) != 0) {
                        backgroundIndex = data.Backgrounds.GetPrevious(backgroundIndex);
                        modi = modi ^ 32;
                    }
                    if (modi != 0) {
                        if ((modi & 8) != 0)
                            linkIndex = data.Links.GetPrevious(linkIndex);
                        if ((modi & 1) != 0)
                            paragraphIndex = data.Paragraphs.GetPrevious(paragraphIndex);
                        if ((modi & 64) != 0)
                            languageIndex = data.Languages.GetPrevious(languageIndex);
                        if ((modi & 128) != 0)
                            anchorIndex = data.Anchors.GetPrevious(anchorIndex);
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
            if (!ReferenceEquals(data, cursor.data))
                throw new InvalidOperationException("Target cursor belongs to different text data.");

            base.Set(cursor);
        }

        /// <summary>
        /// Gets modification flags of the current position.
        /// </summary>
        public int Categories { get { return data.Positions.Items[position].Flags; } }
    }
}
