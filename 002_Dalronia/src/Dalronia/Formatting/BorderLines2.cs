/*
 * Collects border line segments for one box in three lists (main, start and end lines) and paints
 * them relative to an origin and a set of edge directions. Callers add segments in order with
 * AddLine, AddStartLine and AddEndLine. An add may extend the last segment in place instead of
 * appending, when the two join end-to-start with matching offset, thickness, style and colour.
 * After every call, AddLine also rescans the whole main list so that runs of touching segments
 * with the same style share one offset and one thickness. Paint only reads the lists, so it can
 * run any number of times after the adds.
 */
using System;
using System.Collections.Generic;
using Dalronia.Drawing.Colors;
using Dalronia.Publisher;
using Dalronia.Publisher.Rendering;
namespace Dalronia.Formatting
{
	using CellOffset = Dalronia.Vector;
	using CellRange = Dalronia.Formatting.Layout.Direction;
	using Measure = Dalronia.SideHelper;
	using StateTrackingCanvas = Dalronia.Publisher.Rendering.GraphicsContext;
    internal class BorderLines2
    {
        /// <summary>
        /// When true, AddLine never extends the previous segment, even when asked to merge;
        /// AddStartLine and AddEndLine do not read this flag.
        /// </summary>
        private Boolean noMerge;
        /// <summary>
        /// Main segments. Each of the three lists stays null until its first add, which is why
        /// Paint checks for null.
        /// </summary>
        List<Dalronia.Formatting.BorderLines2.LineSegment> lines;
        List<Dalronia.Formatting.BorderLines2.LineSegment> startLines;
        List<Dalronia.Formatting.BorderLines2.LineSegment> endLines;

        public BorderLines2(Boolean noMerge)
        {
            this.noMerge = noMerge;
        }

        public void Paint(StateTrackingCanvas canvas, CellOffset origin, CellRange edges)
        {
            CellOffset lineFrom;
            CellOffset lineTo;
            if (lines != null && lines.Count > 0)
                foreach (var line in lines)
                {
                    lineFrom = origin + Measure.ToOffset(edges.End, line.Start) + Measure.ToOffset(edges.Before, line.Offset);
                    lineTo = lineFrom + Measure.ToOffset(edges.End, line.End - line.Start);
                    BorderLines.DrawLine(canvas, line.Thickness, line.color, line.Style, lineFrom, lineTo, edges);
                }
            CellOffset startFrom, startTo;
            // Start lines are drawn after the main lines, and end lines after both.
            if (startLines != null && startLines.Count > 0)
                foreach (var startLine in startLines)
                {
                    startFrom = origin + Measure.ToOffset(edges.End, startLine.Start) + Measure.ToOffset(edges.Before, startLine.Offset);
                    startTo = startFrom + Measure.ToOffset(edges.End, startLine.End - startLine.Start);
                    BorderLines.DrawLine(canvas, startLine.Thickness, startLine.color, startLine.Style, startFrom, startTo, edges);
                }
            CellOffset endFrom, endTo;
            if (endLines != null && endLines.Count > 0)
                foreach (var endLine in endLines)
                {
                    endFrom = origin + Measure.ToOffset(edges.End, endLine.Start) + Measure.ToOffset(edges.Before, endLine.Offset);
                    endTo = endFrom + Measure.ToOffset(edges.End, endLine.End - endLine.Start);
                    BorderLines.DrawLine(canvas, endLine.Thickness, endLine.color, endLine.Style, endFrom, endTo, edges);
                }
        }

        /// <summary>
        /// Appends a main segment or extends the last one, then normalises the whole list. Priority
        /// is stored on the new segment only when the merge branch is entered; otherwise it stays
        /// 0, which still counts as non-negative in the pass below.
        /// </summary>
        public void AddLine(Double start, Double end, Double offset, BorderStyle style, Double thickness, ColorValue color, Boolean merge, Double priority)
        {
            if (lines == null)
                lines = new List<LineSegment>();
            var segment = new LineSegment(start, end, offset, style, thickness, color);
            LineSegment last;
            if (merge && lines.Count > 0 && !noMerge)
            {
                last = lines[lines.Count - 1];
                segment.Priority = priority;
                // A mergeable segment is absorbed by moving the last segment's End, and the new
                // object is dropped along with its priority.
                if (last.IsMergeable(segment))
                {
                    last.End = segment.End;
                    segment = null;
                }
            }
            if (segment != null)
                lines.Add(segment);
            // Walks the list, grouping consecutive segments whose ends touch within 0.01 and whose
            // styles match. Each group tracks its smallest thickness and its smallest offset, and
            // the offset is taken only from segments with Priority >= 0. For example, 0–10 at
            // offset 2 and thickness 1, followed by 10–20 at offset 1 and thickness 0.5 with the
            // same style, both end at offset 1 and thickness 0.5.
            var minOffset = 0d;
            var minThickness = 0d;
            var group = new List<int>();
            for (int i = 0; i < lines.Count; i++)
            {
                segment = lines[i];
                if (group.Count != 0)
                {
                    var previous = lines[group[group.Count - 1]];
                    if (previous.Combine(segment))
                    {
                        group.Add(i);
                        if (minThickness > segment.Thickness)
                            minThickness = segment.Thickness;
                        if (minOffset > segment.Offset && segment.Priority >= 0)
                            minOffset = segment.Offset;
                    }
                    else
                    {
                        // A break closes the group, and every member gets the group's minimums
                        // whatever its priority.
                        foreach (var index in group)
                        {
                            lines[index].Offset = minOffset;
                            lines[index].Thickness = minThickness;
                        }
                        group.Clear();
                        // Steps back so the segment that broke the chain is revisited and starts
                        // the next group.
                        i--;
                    }
                }
                else
                {
                    group.Add(i);
                    // The first segment of a group seeds both minimums, whatever its priority.
                    minOffset = lines[i].Offset;
                    minThickness = lines[i].Thickness;
                }
            }
            // The last group's minimums are written only to members with non-negative priority.
            foreach (var index in group)
            {
                if (lines[index].Priority >= 0)
                {
                    lines[index].Offset = minOffset;
                    lines[index].Thickness = minThickness;
                }
            }
            group.Clear();
        }

        /// <summary>
        /// Merges on the end list the same way AddLine does, but it ignores noMerge and runs no
        /// normalisation pass; AddStartLine does the same for start lines.
        /// </summary>
        public void AddEndLine(Double start, Double end, Double offset, BorderStyle style, Double thickness, ColorValue color, Boolean merge)
        {
            if (endLines == null)
                endLines = new List<LineSegment>();
            var segment = new LineSegment(start, end, offset, style, thickness, color);
            if (merge && endLines.Count > 0)
            {
                LineSegment last = endLines[endLines.Count - 1];
                if (last.IsMergeable(segment))
                {
                    last.End = segment.End;
                    segment = null;
                }
            }
            if (segment != null)
                endLines.Add(segment);
        }

        public void AddStartLine(Double start, Double end, Double offset, BorderStyle style, Double thickness, ColorValue color, Boolean merge)
        {
            if (startLines == null)
                startLines = new List<LineSegment>();
            var segment = new LineSegment(start, end, offset, style, thickness, color);
            if (merge && startLines.Count > 0)
            {
                LineSegment last = startLines[startLines.Count - 1];
                if (last.IsMergeable(segment))
                {
                    last.End = segment.End;
                    segment = null;
                }
            }
            if (segment != null)
                startLines.Add(segment);
        }

        /// <summary>
        /// One straight border piece: Start and End along the edge, Offset across it, plus style,
        /// thickness, colour and a priority that only AddLine's grouping reads.
        /// </summary>
        public class LineSegment
        {
            public Double Start;
            public Double End;
            public Double Offset;
            public BorderStyle Style;
            public Double Thickness;
            public ColorValue color;
            public Double Priority;

            public LineSegment(Double start, Double end, Double offset, BorderStyle style, Double thickness, ColorValue color)
            {
                this.Start = start;
                this.color = color;
                this.End = end;
                this.Offset = offset;
                this.Style = style;
                this.Thickness = thickness;
            }

            /// <summary>
            /// True when right continues this segment exactly: offsets, the joint (this End against
            /// right's Start) and thicknesses all agree within 0.01, and style and colour are
            /// equal.
            /// </summary>
            public Boolean IsMergeable(LineSegment right)
            {
                return (Math.Abs(right.Offset - Offset) < 0.01 && Math.Abs(End - right.Start) < 0.01 &&
                       Math.Abs(Thickness - right.Thickness) < 0.01 &&
                       Style == right.Style && color.Equals(right.color));
            }

            /// <summary>
            /// A looser test used for AddLine's grouping: only the joint and the style must match,
            /// so segments with a different offset, thickness or colour can still join a group.
            /// </summary>
            public Boolean Combine(LineSegment other)
            {
                return (Math.Abs(End - other.Start) < 0.01 && Style == other.Style);
            }
        }
    }
}
