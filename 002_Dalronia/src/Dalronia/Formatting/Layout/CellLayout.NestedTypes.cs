/*
 * Lays out a root cell's content across the column spans its style returns, formatting one child
 * block section per span and repeating the whole pass while any section reports overflow.
 * ArrangeCells keeps its pass state in PassState as a LayoutPass, whose SlotInfo entries carry
 * each span's bounds, measure and line offsets from one attempt into the next. The nested types
 * are the records this layout works with: border and extent holders, placement and pending-cell
 * data, comparers that order table cells, a border painter that feeds a page-level
 * BorderLinePainter, and track owners that adjust length constraints.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Dalronia.Collections;
using Dalronia.Drawing.Colors;
using Dalronia.Formatting.Contents.Positions;
using Dalronia.Drawing.Graphics;
using Dalronia.Publisher;
using Dalronia.Text;
using Dalronia.Fonts;
using ChildrenOption = Dalronia.CodeMarkers.UntrackedAttribute;
namespace Dalronia.Formatting.Layout
{
	using Edge = Dalronia.Side;
	using Position = Dalronia.Vector;
	using LayoutResult = Dalronia.Formatting.Layout.ArrangeResult;
	using SideFlags = Dalronia.Alignment2;
	using Span = Dalronia.Formatting.Layout.Direction;
	using RangeUtil = Dalronia.TextData;
	using LayoutContent = Dalronia.Formatting.EdgeValues;
	using CellProperty = Dalronia.Formatting.Layout.DataKey;
	public partial class CellLayout : Track.ITrackOwner
	{
		/// <summary>
		/// Formats each span in turn and returns the flags of the last pass. Definition.Kind must
		/// be Root and the style must return at least one span, or it throws. When the spans all
		/// finish without stopping, the result is Done|Handled. A stop inside the last span gives
		/// Stopped|Handled, and an intersection line break gives BreakLoop|Handled.
		/// </summary>
		protected virtual LayoutResult ArrangeCells([Dalronia.CodeMarkers.Tracked] PositionInfo position, [Dalronia.CodeMarkers.Untracked] PositionInfo limit)
		{
		    if (Definition.Kind != ElementKind.Root)
		    {
		        throw new System.InvalidOperationException();
		    }
		    
		    // The start position is snapshotted so that every retry rewinds position to the same
		    // place through Apply.
		    var contentBeginPosition = (PositionInfo)position.Clone();
		    
		    // The pass object is created and the parent's base values copied only when PassState
		    // is empty. Later calls reuse it, and because Extent is only ever raised through
		    // Math.Max it keeps the largest extent seen on this pass object.
		    var layout = (CellLayout.LayoutPass)PassState;
		    
		    if (layout == null)
		    {
		        this.PassState = layout = new CellLayout.LayoutPass();
		        
		        Extents.ContentValues = Parent.Extents.baseValues.Clone();
		    }
		    
		    // Spans are recomputed on every call, even when the pass object is reused.
		    layout.Slots = this.style.GetSpans(this, position);

		    if (layout.Slots.Count == 0)
		    {
		        throw new System.InvalidOperationException("0 columns!");
		    }
		    
            // A pass is repeated only when some section set OverflowFlag, and at most five passes
            // run. If every pass overflows, the loop ends after iteration 4 and the fifth pass's
            // result is returned.
            int iteration = 0;
            LayoutResult cut;
            bool changed;
            do
            {
                changed = false;

                // Before a retry, the position is rewound and the previous pass's sections are
                // dropped, so ChildSegments holds only the current pass's sections.
                if (iteration > 0)
                {
                    position.Apply(contentBeginPosition);
                    ChildSegments.items.Clear();
                }

                cut = LayoutResult.Done | LayoutResult.Handled;

                for (int index = 0; index < layout.Slots.Count; index++)
                {
                    // Once the position no longer overlaps the limit, the remaining spans are
                    // skipped and cut keeps whatever value it already has.
                    if (!position.Overlaps(limit))
                    {
                        break;
                    }
                    
                    var state = new LayoutState();
                    state.mode = ContentFormatMode.Format;
                    
                    var r = Parent.Extents.baseValues.Clone();
                    LayoutContent coordinates = r;
                    
                    // The start edge is shifted back by the span's start. For example, a base
                    // start of 10 and Start3 of 4 give 6.
                    coordinates[Span.Start] = coordinates[Span.Start] - layout.Slots[index].Start3;
                    
                    // The end edge becomes the span's end minus r's start. For example, End2 of 50
                    // with a start of 6 gives 44.
                    r[Span.End] = layout.Slots[index].End2 - r[Span.Start];
                    
                    // The before edge is reduced by the parent's placement kind measured at 0.
                    r[Span.Before] = r[Span.Before] - Parent
                    .RenderState.Placement.Kind.MeasureSpan(0d);
                    
                	// All three runs begin from the same span bounds r, and r also becomes the
                	// section's ContentValues below.
                	state.rightRun = r.Clone();
                	state.leftRun = r.Clone();

                    state.currentRun = r.Clone();
                    
                    // The measure is sized to r's block-direction size and stored on the slot, so
                    // the slot always holds the measure from the latest pass.
                    state.Kind = new StageStack(r.GetSize(this.Span.Block), false);
                    state.Kind.Locked = position.IsLocked;
                    state.Kind.Flagged = Owner.IsAdjustable;
                    
                    layout.Slots[index].Measure = state.Kind;
                    
                    CellLayout section = style.BuildLayout(
                        Content2,
                        this,
                        state,
                        position,
                        ElementKind.Block);
                        
                    // Offsets saved from the previous pass are applied only on retries, so the
                    // section can reuse the line offsets it produced last time.
                    if (iteration > 0 && layout.Slots[index].Offsets != null)
                    {
                        section.SetData(CellProperty.LineOffsets, layout.Slots[index].Offsets);
                    }

                    // Every section in the pass receives the same position.lines as its content
                    // slots.
                    section.SetData(CellProperty.ContentSlots, position.lines);
                    
                    section.Extents.ContentValues = r;

                    this.ChildSegments.Add(section);
                    
                    // Begin and End bracket all of the section's work on this measure. Pending
                    // slots are processed before ProcessSegments runs.
                    state.Kind.Begin(section, this.Span.Block);
                    section.ProcessPendingSlots(state);
                    
                    var cut2 = section.ProcessSegments(state, position, limit, false);
                    
                    state.Kind.End(section);

                    // An overflow in any one span is enough to make the whole do-loop run again.
                    if (section.GetData<bool>(CellProperty.OverflowFlag, false))
                    {
                        changed = true;
                    }

                    // This is read back at 103 on the next pass, and it may be null when the
                    // section stored no offsets.
                    layout.Slots[index].Offsets =
                        section.GetData<Dictionary<int, LayoutContent>>(CellProperty.LineOffsets, null);

                    // This branch is taken when the section stopped or broke the loop, or when the
                    // measure itself asked to stop.
                    if ((cut2 & (LayoutResult.Stopped | LayoutResult.BreakLoop)) != 0 || state.Kind.StopRequested)
                    {
                        // When a segment is selected, the position moves to that segment's first
                        // child and index is set to where that child's element sits in items. If
                        // the child is dirty, childPosition is cleared but index stays set.
                        var finish = state.Kind.SelectSegment();
                        
                        if (finish != null)
                        {
                            position.childPosition = finish.ChildSegments.items[0].GetPosition(state);
                            
                            position.index = position.items.IndexOf(position.childPosition.Element);
                            
                            if (finish.ChildSegments.items[0].isDirty)
                            {
                                position.childPosition = null;
                            }
                        }

                        // The extent grows to the result of AssignPositions whenever that result
                        // is larger than the current value.
                        layout.Extent = Math.Max(
                            layout.Extent,
                            state.Kind.AssignPositions(position, state.Kind.Width));
                        
                        if (finish != null || state.Kind.StopRequested)
                        {
                            bool isIntersectionLineBreak = false;
                            
                            // Each of the flag values 6, 7 and 8 ends the span loop with
                            // BreakLoop. Value 7 also forces a break when the owner is adjustable,
                            // and value 8 does so when the owner is even. Any other value lets the
                            // loop continue.
                            switch (state.Kind.ActiveSizing.Flags)
                            {
                            case 6:
                                isIntersectionLineBreak = true;
                                break;
                            case 7:
                                if (Owner.IsAdjustable)
                                {
                                    position.ForceBreak = true;
                                }
                                isIntersectionLineBreak = true;
                                break;
                            case 8:
                                if (Owner.IsEven)
                                {
                                    position.ForceBreak = true;
                                }
                                isIntersectionLineBreak = true;
                                break;
                            }

                            layout.Extent = Math.Max(
                                layout.Extent,
                                state.Kind.RootStage.Extent[true, true].GetLength(-1));
                                
                            if (isIntersectionLineBreak)
                            {
                                cut = LayoutResult.BreakLoop | LayoutResult.Handled;
                                break;
                            }

                            // A stop in a span before the last one falls through to the next span.
                            // Only a stop in the last span sets Stopped.
                            if (index == layout.Slots.Count - 1)
                            {
                                cut = LayoutResult.Stopped | LayoutResult.Handled;
                                break;
                            }
                        }
                        else
                        {
                            // Neither a selected segment nor a stop request is present, so only
                            // the root stage's extent is added here, after the AssignPositions
                            // call made above.
                            layout.Extent = Math.Max(
                                layout.Extent,
                                state.Kind.RootStage.Extent[true, true].GetLength(-1));
                        }
                    }
                    else
                    {
                        // This is the normal case, in which positions are assigned and both the
                        // assigned size and the root stage's extent feed Extent.
                        layout.Extent = Math.Max(
                            layout.Extent,
                            state.Kind.AssignPositions(
                                position, 
                                state.Kind.Width));
                        
                        layout.Extent = Math.Max(
                            layout.Extent,
                            state.Kind.RootStage.Extent[true, true].GetLength(-1));
                    }

                    // A section that reports Done ends the span loop without changing cut for this
                    // span.
                    if ((cut2 & LayoutResult.Done) != 0)
                    {
                        break;
                    }
                }

                iteration++;
            }
            while (changed && iteration < 5);

            // When the content needed more than one section, the parent is told to lay out again.
            if (this.ChildSegments.Count > 1)
            {
                Parent.RenderState.NeedsRelayout = true;
            }

            return cut;

		}

		void ResetPending(LayoutState placement)
		{
		}

		#region Nested classes
/// <summary>
/// Holds three borders together with the edge they belong to, and all four values can be changed
/// after construction.
/// </summary>
internal class CellBorder
{
	private Border first;
	private Border third;
	private Border second;
	private Edge index;

	public CellBorder()
	{
	}

	public CellBorder(Border first, Border second, Border third, Edge index)
	{
		this.first = first;
		this.third = third;
		this.second = second;
		this.index = index;
	}

	public Border First
	{
		get
		{
			return first;
		}
		set
		{
			first = value;
		}
	}

	public Border Second
	{
		get
		{
			return second;
		}
		set
		{
			second = value;
		}
	}

	public Border Third
	{
		get
		{
			return third;
		}
		set
		{
			third = value;
		}
	}

	public Edge Index
	{
		get
		{
			return index;
		}
		set
		{
			index = value;
		}
	}
}

/// <summary>
/// An immutable set of four lengths that are fixed at construction.
/// </summary>
internal class CellExtent
{
	private readonly double first;
	private readonly double second;
	private readonly double third;
	private readonly double fourth;

	public CellExtent(double first, double second, double third, double fourth)
	{
		this.first = first;
		this.second = second;
		this.third = third;
		this.fourth = fourth;
	}

	public double First
	{
		get
		{
			return first;
		}
	}

	public double Second
	{
		get
		{
			return second;
		}
	}

	public double Third
	{
		get
		{
			return third;
		}
	}

	public double Fourth
	{
		get
		{
			return fourth;
		}
	}
}

private class StrokeInfo
{
	public double Offset;
	public double Size;
	public bool Dashed;
	public bool Filled;

	public StrokeInfo()
	{
	}

	/// <summary>
	/// This constructor is private, so outside code can only obtain a filled instance through
	/// Clone.
	/// </summary>
	private StrokeInfo(double offset, double size, bool dashed, bool filled)
	{
		Offset = offset;
		Size = size;
		Dashed = dashed;
		Filled = filled;
	}

	public StrokeInfo Clone()
	{
		return new StrokeInfo(Offset, Size, Dashed, Filled);
	}
}

/// <summary>
/// Collects data for one route through the grid, with a start anchor and start segments, an end
/// anchor and end segments, and stop extents.
/// </summary>
internal class RouteData
{
	internal List<double> Samples;

	internal CellBorder[,] Forward;

	internal CellBorder[,] Backward;

	internal double Low;
	internal double High;

	internal CellExtent[] Stops;

	internal double Origin;

	internal double Extent = 0;
	internal CellGrid StartAnchor;
	internal DynamicArray2D<GridCell<CellPlacement2>> StartSegments;

	internal double Pivot;
	internal CellGrid EndAnchor;
	internal DynamicArray2D<GridCell<CellPlacement2>> EndSegments;

	/// <summary>
	/// Starts at -1, which is below every valid array index.
	/// </summary>
	internal int SelectedIndex = -1;
}

internal class CellPlacement2
{
	private readonly double height;
	private readonly StageStack measure;

	/// <summary>
	/// Both values are captured once, when the object is built. Height is the cell's
	/// block-direction axis value resolved against the block size of its empty values, and the
	/// result does not follow later changes to the cell.
	/// </summary>
	public CellPlacement2(LayoutState placement, CellLayout cell)
	{
		measure = placement.Kind;

		height = cell
			.AxisValues[cell.Parent.Span.Block]
			.GetLength(cell.Extents.EmptyValues.GetSize(cell.Parent.Span.Block));
	}

	public double Height
	{
		get
		{
			return height;
		}
	}

	public StageStack Measure
	{
		get
		{
			return measure;
		}
	}
}

internal class PendingCell
{
	internal StageStack Measure;
	internal double Baseline;
	internal double Top;
	internal double Bottom;
	internal StageRecord Style;
	internal int ColumnIndex;
	internal GridCell<CellLayout> Cell;
}

internal class RowMergePlan : Track.ITrackOwner
{
	private readonly int count;
	private readonly StageRecord[] cells;
	private readonly StageStack[] measures;
	private readonly int[] levels;
	private double[] heights;
	private readonly bool wrapped;

	private readonly double baseline;

	private readonly int depth;

	/// <summary>
	/// The three arrays are sized by size, while count is stored separately and is what Count
	/// returns.
	/// </summary>
	public RowMergePlan(
		int count, int size, double baseline, int depth, bool wrapped)
	{
		this.count = count;
		cells = new StageRecord[size];
		measures = new StageStack[size];
		levels = new int[size];
		this.wrapped = wrapped;
		this.baseline = baseline;
		this.depth = depth;
	}

	/// <summary>
	/// As a track owner it contributes an empty range and leaves every constraint passed to it
	/// unchanged.
	/// </summary>
	public Range ProvideRange(Edge edge, bool isStart)
	{
		return new Range();
	}

	public void AdjustMode(ref LengthConstraint constraint)
	{
	}

	public void ValidateMode(ref LengthConstraint constraint)
	{
	}

	public void FinalizeMode(ref LengthConstraint constraint)
	{
	}

	public void Scale(double factor)
	{
	}

	public int Count
	{
		get
		{
			return count;
		}
	}

	public StageRecord[] Cells
	{
		get
		{
			return cells;
		}
	}

	public StageStack[] Measures
	{
		get
		{
			return measures;
		}
	}

	public double[] Heights
	{
		get
		{
			// The heights array is created on first read and has one slot per cell.
			if (heights == null)
			{
				heights = new double[cells.Length];
			}
			return heights;
		}
	}

	public bool Wrapped
	{
		get
		{
			return wrapped;
		}
	}

	public int[] Levels
	{
		get
		{
			return levels;
		}
	}

	public double Baseline
	{
		get
		{
			return baseline;
		}
	}

	public int Depth
	{
		get
		{
			return depth;
		}
	}
}

class SpanOrderComparer : IComparer<Dalronia.Formatting.Contents.TableContent.Cell>
{
	public int Compare(Dalronia.Formatting.Contents.TableContent.Cell x, Dalronia.Formatting.Contents.TableContent.Cell y)
	{
		// When exactly one of the two cells spans a single column, the difference in spans puts
		// that cell first. For example, spans 1 and 3 give -2. Otherwise, cells in the same row
		// are ordered by end column and other cells by row. For example, column 0 span 2 against
		// column 1 span 2 gives 2 - 3 = -1.
		if ((((x).ColumnSpan == 1) ^ ((y).ColumnSpan == 1)))
		{
			return (x).ColumnSpan - (y).ColumnSpan;
		}
		
		if ((x).Row == (y).Row)
		{
			return (x).Column + (x).ColumnSpan - (y).Column - (y).ColumnSpan;
		}
		
		return (x).Row - (y).Row;
	}
}
class EndOrderComparer : IComparer<Dalronia.Formatting.Contents.TableContent.Cell>
{
	public int Compare(Dalronia.Formatting.Contents.TableContent.Cell x, Dalronia.Formatting.Contents.TableContent.Cell y)
	{
		// Cells are ordered by end column (Column + ColumnSpan), and ties are broken by row. For
		// example, column 1 span 2 and column 2 span 1 both end at 3, so the cell in the lower row
		// number comes first.
		if ((x).Column + (x).ColumnSpan == (y).Column + (y).ColumnSpan)
		{
			return (x).Row - (y).Row;
		}
		
		return (x).Column + (x).ColumnSpan - (y).Column - (y).ColumnSpan;
	}
}

public class PendingEntry
{
	public LayoutContent Offsets;
	public CellLayout Layout;
	public StageStack Measure;
}

        /// <summary>
        /// Marks one line of text by a start cursor and an end cursor, and adjusts length
        /// constraints according to the kind of element found at either end.
        /// </summary>
        protected internal class TextSpan : Track.ITrackOwner, ICloneable
        {
            [Dalronia.CodeMarkers.Tracked]
            public TextCursor Start4;
            [Dalronia.CodeMarkers.Tracked]
            public TextCursor End3;
            /// <summary>The line's first and last cursor under the names the block formatters read.</summary>
            public TextCursor Start { get { return Start4; } }
            public TextCursor End { get { return End3; } }


            public Range Extent;

            public TextSpan(
                [Dalronia.CodeMarkers.Tracked] TextCursor start,
                [Dalronia.CodeMarkers.Tracked] TextCursor end)
            {
                this.Start4 = start;
                this.End3 = end;
            }

            public object Clone()
            {
                return new TextSpan(Start4.Clone(), End3.Clone());
            }

            /// <summary>
            /// The index is advanced before each character is appended, so the start element is
            /// skipped and the end element is included. End3 must be reachable from Start4 through
            /// NextIndex. Text longer than 20 characters is shortened to its first 8 and last 8
            /// characters, so 30 characters become a 19-character string.
            /// </summary>
            public override string ToString()
            {
                var text = new StringBuilder();
                int i = Start4.Index;
                while (i != End3.Index)
                {
                    i = Start4.Buffer.Elements.NextIndex(i);
                    text.Append((char)Start4.Buffer.Elements[i].Character);
                }

                if (text.Length > 20)
                {
                    return string.Format("{0}...{1}", 
                        text.ToString(0, 8), 
                        text.ToString(text.Length - 8, 8));
                }
                
                return text.ToString();
            }

            public Range ProvideRange(Edge edge, bool isStart)
            {
                return Range.Empty;
            }

            public void AdjustMode(ref LengthConstraint constraint)
            {
            }

            public void ValidateMode(ref LengthConstraint constraint)
            {
                // Only a non-empty line is checked. A dash at the end leaves the constraint as it
                // is, a choice element sets Primary to float.MaxValue, and a space sets Flags to
                // 3.
                if (Start4.Index != End3.Index)
                {
                    switch (End3.Element.Flags & TextFlags.TypeMask)
                    {
                    case TextFlags.EnDash:
                    case TextFlags.EmDash:
                        return;
                    case TextFlags.Choice:
                        constraint.Primary = float.MaxValue;
                        return;
                    case TextFlags.Space:
                        constraint.Flags = 3;
                        return;
                    }
                }
            }

            public void FinalizeMode(ref LengthConstraint constraint)
            {
                // This applies the same rules as ValidateMode, but to the element at the start of
                // the line. It is skipped when the line is empty or when Start4.Index is -2.
                if (Start4.Index != End3.Index
                    && Start4.Index != -2)
                {
                    switch (Start4.Buffer.Elements[Start4.Index].Flags & TextFlags.TypeMask)
                    {
                    case TextFlags.EnDash:
                    case TextFlags.EmDash:
                        return;
                    case TextFlags.Choice:
                        constraint.Primary = float.MaxValue;
                        return;
                    case TextFlags.Space:
                        constraint.Flags = 3;
                        return;
                    }
                }
            }

            public void Scale(double factor)
            {
            }
        }


		/// <summary>
		/// Данные для обработки контента
		/// </summary>
		protected internal class CellRenderContext
		{
			[Dalronia.CodeMarkers.Tracked]
			public RangeUtil Fill2;
			public RangeUtil Outline;
			[Dalronia.CodeMarkers.Untracked]
			public RangeUtil Anchor;

			public TextBuffer.TextElement Style;

			[Dalronia.CodeMarkers.Tracked]
			public FilteredCursor Position;

			[Dalronia.CodeMarkers.Tracked]
			public TextCursor Origin;
			[Dalronia.CodeMarkers.Tracked]
			public TextCursor Limit;

			[ChildrenOption()]
			public Range Left;

			[ChildrenOption()]
			public Range Top;

			[ChildrenOption()]
			public Range Right;

			public bool ShowLeft;
			public bool ShowRight;
			public bool ShowTop;
			public bool ShowBottom;

			[Dalronia.CodeMarkers.Tracked]
			public LayoutState Placement;
			public TextCursor Text;
			public bool IsPlaced = false;

			public Span SpanInfo;

			[ChildrenOption()]
			public TextCursor Label;

			[ChildrenOption()]
			public Range Bottom;

			public bool Enabled = true;
			public double Zoom = 1;

			[Dalronia.CodeMarkers.Tracked]
			public Track Owner;

			/// <summary>
			/// When no limit is given, the context is bounded by the position's own end position.
			/// The layout's hyphen spacing is created on first use and stored on the layout, so
			/// every later context built for the same layout reads that stored value. Zoom falls
			/// back to 1 when the layout has no ZoomFactor data.
			/// </summary>
			public CellRenderContext([Dalronia.CodeMarkers.Tracked] CellLayout layout, [Dalronia.CodeMarkers.Tracked] LayoutState placement, [Dalronia.CodeMarkers.Tracked] Dalronia.Formatting.Contents.Positions.BoundedPosition position, [ChildrenOption] Dalronia.Formatting.Contents.Positions.BoundedPosition limit)
			{
				this.Placement = placement;
				this.Position = position.currentRange;

				this.Limit = limit == null ? position.endPosition : limit.currentRange;
				this.Origin = position.currentRange.Clone();

				var spacing = layout.HyphenSpacing;

				if (spacing == null)
				{
					layout.HyphenSpacing = spacing = layout.GetEmptySpacing();
				}

				this.Fill2 = spacing;

				this.SpanInfo = Span.Create(0, layout.Span.WritingMode);

				this.Zoom = layout.GetData(CellProperty.ZoomFactor, 1d);
			}
		}

		/// <summary>
		/// The style, width, offset and colour of each line are kept in fields so that the
		/// PaintSegment callback can use them. For that reason PaintBorders must set them before
		/// any segment is painted.
		/// </summary>
		private class BorderPainter
		{
			CellLayout layout;
			BorderOptions style;
			double start;
			BorderLinePainter painter;
			double baseline;

			ColorValue topColor;
			double topWidth;
			double topOffset;
			BorderStyle topStyle;

			ColorValue leftColor;
			double leftWidth;
			double leftOffset;
			BorderStyle leftStyle;

			ColorValue bottomColor;
			double bottomWidth;
			double bottomOffset;
			BorderStyle bottomStyle;

			public BorderPainter(CellLayout layout, BorderOptions style)
			{
				this.layout = layout;
				this.style = style;
			}

			/// <summary>
			/// Computes each enabled line's style, width, offset and colour. Lines that join are
			/// added once across the whole margin and the spaces drawn before and after it (leading,
			/// trailing), and the rest are added per segment through PaintSegment.
			/// </summary>
			public void PaintBorders(Dalronia.Text.TextBuffer buffer, double leading, double trailing)
			{
				baseline = layout.Parent.Align.Baseline;

				var font = layout.Content2.FindFont(buffer);
				var fontSize = layout.Content2.Width;
				var page = layout.GetPage();
				painter = page.GetData<BorderLinePainter>(CellProperty.BorderLinePainter, null);

				// The horizontal origin of every line, in the page's start direction, taken from
				// the page's extents and origin minus the layout's margin and origin.
				start = page.Extents[page.Span.Start]
					+ page.Origin[page.Span.Start]
					- layout.Extents.ComputedMargins[page.Span.Start]
				    - layout.Origin[page.Span.Start];

				if (style.TopEnabled)
				{
					topStyle = style.TopStyle ?? BorderStyle.Solid;
					topWidth = style.TopWidth;

					// A width that is NaN or not positive is derived from the font. For example,
					// font size 12 with an underline thickness of 50 in 1000 units gives 0.6,
					// which InflateWidth then adjusts for the style.
					if (!(topWidth > 0))
					{
						topWidth = topStyle.InflateWidth(fontSize * font.UnderlineThickness / font.UnitsPerEm);
					}

					topOffset = fontSize * font.UnderlinePosition / font.UnitsPerEm;

					topColor = style.TopColor
					    ?? layout.Canvas.Source.State.FillColor;

					if (style.TopJoins)
					{
						painter.AddTopLine(
							start - leading,
							start + layout.Extents.ComputedMargins.GetSize(
								layout.Span.Start) + trailing,
							baseline+topOffset,
							topStyle,
							topWidth,
							topColor,
							true);
					}
				}

				if (style.LeftEnabled)
				{
					leftStyle = style.LeftStyle ?? BorderStyle.Solid;

					leftWidth = style.LeftWidth;

					if (!(leftWidth > 0))
					{
						leftWidth = leftStyle.InflateWidth(fontSize * font.UnderlineThickness / font.UnitsPerEm);
					}

					// Sits at half the x-height above the baseline offset, whereas the top line
					// uses the underline position and the bottom line uses the cap height.
					leftOffset = fontSize * font.XHeight / (2 * font.UnitsPerEm);

					leftColor = style.LeftColor ?? layout.Canvas.Source.State.FillColor;

					if (style.LeftJoins)
					{
						painter.AddBottomLine(
							start - leading,
							start + layout.Extents.ComputedMargins.GetSize(
								layout.Span.End) + trailing,
							baseline+leftOffset,
							leftStyle,
							leftWidth,
							leftColor,
							true);
					}
				}

				if (style.BottomEnabled)
				{
					bottomStyle = style.BottomStyle ?? BorderStyle.Solid;
				    bottomWidth = style.BottomWidth;

				    if (!(bottomWidth > 0))
					{
					    bottomWidth = bottomStyle.InflateWidth(fontSize * font.UnderlineThickness / font.UnitsPerEm);
					}
					bottomOffset = fontSize * font.CapHeight / font.UnitsPerEm;

					bottomColor = style.BottomColor
					    ?? layout.Canvas.Source.State.FillColor;

					// With SuppressBottom set, the bottom line is added once across the whole span
					// here. PaintSegment adds it per segment only when SuppressBottom is clear.
					if (style.SuppressBottom)
					{
						painter.AddRightLine(
							start - leading,
							start + layout.Extents.ComputedMargins.GetSize(
								layout.Span.End) + trailing,
							baseline+bottomOffset,
							bottomStyle,
							bottomWidth,
							bottomColor,
							true);
					}
				}

				// Lines that are not joined appear only when ShouldDrawBottom returns true and
				// WalkSegments calls back into PaintSegment.
				if (style.ShouldDrawBottom())
				{
				    layout.WalkSegments(PaintSegment);
				}
			}

			/// <summary>
			/// Called once per segment. When skip is true, nothing is drawn for that segment.
			/// Otherwise, each enabled line that was not added as a whole gets a piece running from
			/// start + segmentStart to start + segmentEnd.
			/// </summary>
			void PaintSegment(double segmentStart, double segmentEnd, bool skip)
			{
				if (style.TopEnabled && !style.TopJoins && !skip)
				{
					painter.AddTopLine(
						start + segmentStart,
						start + segmentEnd,
						baseline + topOffset,
						topStyle,
						topWidth,
						topColor,
						true);
				}
				if (style.LeftEnabled && !style.LeftJoins && !skip)
				{
					painter.AddBottomLine(
						start + segmentStart,
						start + segmentEnd,
						baseline + leftOffset,
						leftStyle,
						leftWidth,
						leftColor,
						true);
				}
				if (style.BottomEnabled && !style.SuppressBottom && !skip)
				{
					painter.AddRightLine(
						start + segmentStart,
						start + segmentEnd,
						baseline + bottomOffset,
						bottomStyle,
						bottomWidth,
						bottomColor,
						true);
				}
			}
		}

        public class CellPlacement
        {
            internal SideFlags Lines;
            public CellLayout Cell;
            public LayoutContent Offset;

            public ClipPath<double> Bounds;
            public bool IsFixed;
            public StageStack Measure;
            public double Weight;
            public LayoutState Placement;
        }

	    public class ContentSlot
	    {
	        public Dalronia.Formatting.Contents.Positions.Position Position;
	        public Dalronia.Formatting.Contents.ContentElement Content3;
	    }

	    protected internal class AxisLayout
	    {
	        public Dalronia.Publisher.Layout.PropertyBinding Font;

	        public LayoutContent Offsets;

	        public SideMap<TrackExtent> Extents;

	        public bool IsStretched;
	        public bool IsCollapsed;

	        public class TrackExtent
	        {
	            public double Minimum;
	            public Interval Limits;
	            public double[] Candidates;
	            public bool IsFlexible;
	            public Dalronia.Xml.Attributes.LengthAttribute Width;

	            /// <summary>
	            /// Without a width, the result is the offset minus the origin on that edge. With a
	            /// width, the width is resolved as an absolute length against the origin size minus
	            /// the offsets size, and then shifted the same way. For example, a width of 100, an
	            /// offset of 20 and an origin of 5 give 115. A NaN result falls back to the case
	            /// without a width.
	            /// </summary>
	            public double ComputeExtent(LayoutContent offsets, LayoutContent origin, Edge edge)
	            {
	                if (Width == null)
	                {
	                    return -origin[edge] + offsets[edge];
	                }
	                
	                var extent = Width.GetLength(Dalronia.Xml.Attributes.AttributeKind.Absolute2, null, origin.GetSize(edge) - offsets.GetSize(edge)) - origin[edge] + offsets[edge];
	                if (!double.IsNaN(extent))
	                {
	                    return extent;
	                }
	                
	                return -origin[edge] + offsets[edge];
	            }

	            /// <summary>
	            /// Picks the last candidate that lies within the limits, and falls back to the
	            /// lower limit when none does or when there are no candidates, or to the optimum
	            /// when no lower limit is set (an image with no width or height, or only a maximum).
	            /// </summary>
	            public double ResolveLimit()
	            {
	                var tmp = double.NaN;
	                if (Candidates != null)
	                {
	                    // Later matches overwrite earlier ones. For example, with candidates 10,
	                    // 40 and 90 and limits covering 10 to 50, the result is 40.
	                    foreach (var candidate in Candidates)
	                    {
	                        if (Limits.Contains(candidate))
	                        {
	                            tmp = candidate;
	                        }
	                    }
	                }

	                if (double.IsNaN(tmp))
	                {
	                    tmp = double.IsNaN(Limits.Minimum) ? Limits.Optimum : Limits.Minimum;
	                }

	                return tmp;
	            }
	        }
	    }

	    class EmptyMeasurer : Track.ITrackOwner
        {
            public bool IsEmpty;

            public Range ProvideRange(Edge edge, bool isStart)
            {
                return new Range();
            }

            public void AdjustMode(ref LengthConstraint constraint)
            {
            }

            /// <summary>
            /// Makes both the secondary and the tertiary constraint unbounded.
            /// </summary>
            public void ValidateMode(ref LengthConstraint constraint)
            {
                constraint.Secondary = float.PositiveInfinity;
                constraint.Tertiary = float.PositiveInfinity;
            }

            public void FinalizeMode(ref LengthConstraint constraint)
            {
            }

            public void Scale(double factor)
            {
            }
        }

		public class TableContext
		{
		    public LayoutState Placement;
		    public bool NeedsRelayout;
		    public bool HasOverflow;
		    public CellLayout Parent;
		    public bool IsCompact;
		    public Dalronia.Formatting.Contents.FormatContent Theme;
		    public Dalronia.Formatting.Contents.ContentBuilder Lines;

		    public Dalronia.Formatting.Contents.ContentItem Page;
		    // The names ContentFormatter and ReportFormatter read (gen A's ParagraphState: IsFinished/IsBusy/Section): the
		    // region is done once ArrangePositions asked for the relayout, suspended once it overflowed; Lines is its builder.
		    public bool IsComplete { get { return NeedsRelayout; } }
		    public bool IsSuspended { get { return HasOverflow; } }
		    public Dalronia.Formatting.Contents.ContentBuilder Builder { get { return Lines; } set { Lines = value; } }
		    public Dalronia.Formatting.Contents.ContentBuilder Section { get { return Lines; } }
		    // The Word block's names (ContentBlock.ArrangePositions; gen A ParagraphState HasPrevious/HasNext): the region
		    // has a part on an earlier / a later page. Nothing sets them yet, so a region counts as whole.
		    internal bool HasPrevious;
		    internal bool HasNext;
		}

	    public class Behavior2
	    {
	        public Interval Rect;
	        public Alignment2 Alignment;
	        public double Start2;
	        public double Extent;
	        public bool IsVisible2;
	        public Track Owner;
	        public HeightMode HeightMode;
	        public BorderStyle BorderStyle;
	        /// <summary>
	        /// Starts as NaN rather than zero.
	        /// </summary>
	        public double Spacing = double.NaN;
	        public double BorderWidth;
	        public ColorValue BorderColor;
	        public StageStack Measure;
	        public CellLayout Parent;

	    }

	    public enum HeightMode
	    {
	        Auto,
	        Content,
	        Fixed
	    }

	    public enum Alignment2
	    {
	        Start,
	        Center,
	        End,
	        Fill
	    }

	    public class ParagraphInfo
	    {
	        public int MinSpan = -1;
	        public int DefaultRows = 2;
	        public int DefaultColumns = 2;
	    }

		/// <summary>
		/// Kept in PassState by ArrangeCells and reused across calls. Extent holds the largest
		/// extent reached by any span.
		/// </summary>
		public class LayoutPass
		{
			public List<SlotInfo> Slots;
			public double Extent;
		}

		/// <summary>
		/// Offsets are written after each section is formatted and read back on the next retry, so
		/// a span reuses the line offsets from its previous attempt.
		/// </summary>
		public class SlotInfo
		{
			public double Start3;
			public double End2;
			public StageStack Measure;
			public Dictionary<int, LayoutContent> Offsets;

			public SlotInfo(double start, double end)
			{
				this.Start3 = start;
				this.End2 = end;
			}
		}

		#endregion

		delegate SideMap<BorderDrawing.BorderEdge> MergePairHandler(
			BorderDrawing.BorderEdge first, BorderDrawing.BorderEdge second, CellLayout.CellBorder firstBorder,
			CellLayout.CellBorder secondBorder, int index);

		delegate void PlaceCellHandler(
			Dalronia.Formatting.Contents.TableContent.Cell cell, int start, CellGrid grid, Position point);

		/// <summary>
		/// Has the same signature as BorderPainter.PaintSegment, which is the callback that
		/// WalkSegments invokes.
		/// </summary>
		delegate void BorderDrawHandler(double start, double end, bool skip);
	}
}
