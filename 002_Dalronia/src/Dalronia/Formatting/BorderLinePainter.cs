/*
 * Collects border line segments for top, right and bottom sides, then draws them all relative to
 * an origin. Each Add call records a segment from Start to End at an Offset. When merging is
 * requested, a segment that continues the last stored one with the same offset, width, style and
 * colour extends that segment instead of being added. Paint turns every stored segment into a line
 * through BorderDrawing.DrawLine, and the three sides use the same geometry.
 */
using System;
using System.Collections.Generic;
using Dalronia.Drawing.Colors;

namespace Dalronia.Formatting
{
	using Offset = Dalronia.Vector;
	using GridContext = Dalronia.Formatting.Layout.Direction;
	using BorderSides = Dalronia.SideHelper;
    public class BorderLinePainter
    {
        /// <summary>
        /// Checked only by AddTopLine. When true, top segments are never merged; right and bottom
        /// merging does not read it.
        /// </summary>
        private readonly bool keepSeparate;
        /// <summary>
        /// The lists are created on the first Add for their side, so Paint must treat null as
        /// "nothing to draw".
        /// </summary>
        private List<BorderLineSegment> topLines;
        private List<BorderLineSegment> rightLines;
        private List<BorderLineSegment> bottomLines;

        public BorderLinePainter(bool keepSeparate)
        {
            this.keepSeparate = keepSeparate;
        }

        public void Paint(Dalronia.Publisher.Rendering.GraphicsContext paper,
            Offset Left, GridContext boxInfo)
        {
            Offset vLineLeft, vLineRight;
            if (topLines != null && topLines.Count > 0)
            {
                foreach (BorderLineSegment info in topLines)
                {
                    // The line starts at Left, moved by Start along boxInfo.End and by Offset
                    // along boxInfo.Across. It then runs for End - Start along boxInfo.End.
                    vLineLeft = Left + BorderSides.ToPoint(boxInfo.End, info.Start)
                        + BorderSides.ToPoint(boxInfo.Across, info.Offset);
                    vLineRight = vLineLeft + BorderSides.ToPoint(boxInfo.End,
                        info.End - info.Start);

                    BorderDrawing.DrawLine(paper, info.Width, info.Color, info.Style,
                        vLineLeft, vLineRight, boxInfo);
                }
            }

            Offset hLineTop, hLineBottom;
            if (rightLines != null && rightLines.Count > 0)
            {
                // Right lines use the same geometry as top lines: they run along boxInfo.End,
                // shifted along boxInfo.Across.
                foreach (BorderLineSegment info in rightLines)
                {
                    hLineTop = Left + BorderSides.ToPoint(boxInfo.End, info.Start)
                        + BorderSides.ToPoint(boxInfo.Across, info.Offset);
                    hLineBottom = hLineTop + BorderSides.ToPoint(boxInfo.End,
                        info.End - info.Start);

                    BorderDrawing.DrawLine(paper, info.Width, info.Color, info.Style,
                        hLineTop, hLineBottom, boxInfo);
                }
            }

            Offset hTableLineTop, hTableLineBottom;
            if (bottomLines != null && bottomLines.Count > 0)
            {
                foreach (BorderLineSegment info in bottomLines)
                {
                    hTableLineTop = Left + BorderSides.ToPoint(boxInfo.End, info.Start)
                        + BorderSides.ToPoint(boxInfo.Across, info.Offset);
                    hTableLineBottom = hTableLineTop + BorderSides.ToPoint(boxInfo.End,
                        info.End - info.Start);

                    BorderDrawing.DrawLine(paper, info.Width, info.Color, info.Style,
                        hTableLineTop, hTableLineBottom, boxInfo);
                }
            }
        }

        public void AddTopLine(double ln, double rn, double offset,
            BorderStyle border, double width, Dalronia.Drawing.Colors.ColorValue color, bool merge)
        {
            if (topLines == null) { topLines = new List<BorderLineSegment>(); }
            BorderLineSegment newInfo = new BorderLineSegment(ln, rn, offset, border, width, color);

            // Merging needs the caller's merge flag, at least one earlier top segment, and
            // keepSeparate false. Only the last segment is compared, so segments that are not
            // added in order never merge.
            if (merge && (topLines.Count > 0) && (keepSeparate == false))
            {
                BorderLineSegment lastInfo = topLines[topLines.Count - 1];
                if (lastInfo.IsMergeableWith(newInfo))
                {
                    // The stored segment is edited in place. For example, a last segment 0..10 and
                    // a new segment 10.005..20 with the same offset, width, style and colour leave
                    // a single segment 0..20 and add nothing.
                    lastInfo.End = newInfo.End;
                    newInfo = null;
                }
            }
            if (newInfo != null)
            {
                topLines.Add(newInfo);
            }
        }

        public void AddBottomLine(double ln, double rn, double offset,
            BorderStyle border, double width, Dalronia.Drawing.Colors.ColorValue color, bool merge)
        {
            if (bottomLines == null) { bottomLines = new List<BorderLineSegment>(); }
            BorderLineSegment newInfo = new BorderLineSegment(ln, rn, offset, border, width, color);

            // Unlike AddTopLine, this condition does not include keepSeparate.
            if (merge && (bottomLines.Count > 0))
            {
                BorderLineSegment lastInfo = bottomLines[bottomLines.Count - 1];
                if (lastInfo.IsMergeableWith(newInfo))
                {
                    lastInfo.End = newInfo.End;
                    newInfo = null;
                }
            }
            if (newInfo != null)
            {
                bottomLines.Add(newInfo);
            }
        }

        public void AddRightLine(double ln, double rn, double offset,
            BorderStyle border, double width, Dalronia.Drawing.Colors.ColorValue color, bool merge)
        {
            if (rightLines == null) { rightLines = new List<BorderLineSegment>(); }
            BorderLineSegment newInfo = new BorderLineSegment(ln, rn, offset, border, width, color);

            if (merge && (rightLines.Count > 0))
            {
                BorderLineSegment lastInfo = rightLines[rightLines.Count - 1];
                if (lastInfo.IsMergeableWith(newInfo))
                {
                    lastInfo.End = newInfo.End;
                    newInfo = null;
                }
            }
            if (newInfo != null)
            {
                rightLines.Add(newInfo);
            }
        }

        /// <summary>
        /// Holds one border run in the painter's coordinates. Its fields are public and mutable,
        /// which is how merging extends End.
        /// </summary>
        public class BorderLineSegment
        {
            public double Start;
            public double End;
            public double Offset;
            public BorderStyle Style;
            public double Width;
            public Dalronia.Drawing.Colors.ColorValue Color;

            public BorderLineSegment(double ln, double rn, double offset, BorderStyle border,
                double width, Dalronia.Drawing.Colors.ColorValue color)
            {
                this.Start = ln;
                this.Color = color;
                this.End = rn;
                this.Offset = offset;
                this.Style = border;
                this.Width = width;
            }

            /// <summary>
            /// Offsets, the join point (this End against other.Start) and widths must each differ
            /// by less than 0.01. Style and colour must be equal. The order matters: only a segment
            /// that starts where this one ends qualifies.
            /// </summary>
            public bool IsMergeableWith(BorderLineSegment other)
            {
                return ((System.Math.Abs(other.Offset - Offset) < 0.01) &&
                    (System.Math.Abs(End - other.Start) < 0.01) &&
                    (System.Math.Abs(Width - other.Width) < 0.01) &&
                    (Style == other.Style) && (Color.Equals(other.Color)));
            }
        }
    }
}
