/*
 * Paints cell and table borders onto the current document of a PageOutput. Each border style code
 * maps, through two hashtables, to a side painter, which fills the band between an inner and an
 * outer rectangle for one side. Groove and Solid also map to a corner painter that draws a whole
 * four-sided frame in one call. DrawCellBorder tries the whole-frame path when all four colors
 * match and otherwise paints side by side. DrawRowBorders joins runs of equal cell borders into
 * single rectangles, while DrawCollapsedBorders and DrawSimpleBorders walk a grid of edge
 * specifications: a horizontal pass fills a per-node flag array and row positions that the
 * vertical pass then reads. All painters share the document's fill, stroke, line width and dash
 * state, so each one sets the colors it needs before building its path.
 */
using System;
using System.Drawing.Drawing2D;
using Dalronia.Core;
using Dalronia.Drawing.Colors;
using Dalronia.Drawing.Document;
using Dalronia.Drawing.Document.Faces;
using Dalronia.Xml.FO.Borders;
using Dalronia.Xml.FO.IndexRanges;

namespace Dalronia.Xml.FO.Core.Formatting.Backgrounds
{
using Rectangle2 = Dalronia.Core.Rectangle2;
using TableBodyArea = Dalronia.Xml.FO.IndexRanges.TableColumnArea;
using CollapsedTableArea = Dalronia.Xml.FO.IndexRanges.CollapsedBorderTable;
using SeparateTableArea = Dalronia.Xml.FO.IndexRanges.CollapsedBorderBox;
	/// <summary>
	/// Holds the painter tables and the page output that every drawing method shares; the entry
	/// points are DrawCellBorder for a single box and DrawRowBorders, DrawCollapsedBorders and
	/// DrawSimpleBorders for tables.
	/// </summary>
	internal class BorderRenderer
	{
		/// <summary>
		/// Gets the drawing origin, the inner and outer boxes of a whole frame, whether all four
		/// thicknesses match, and the color. A false result makes TryDrawCornerBorder return false,
		/// and the cell is then painted side by side.
		/// </summary>
		public delegate bool CornerPainter(Point2D origin, FlowBox inner, FlowBox outer, bool uniform, IColor color);

		/// <summary>
		/// Fills the band between inner and outer for one side, in page coordinates where Top is
		/// above Bottom (y grows upward). Every painter registered here returns true, and no caller
		/// in this class reads the result.
		/// </summary>
		public delegate bool SidePainter(Rectangle2 inner, Rectangle2 outer, IColor color, BorderSide side);

		/// <summary>
		/// Default marks an interior grid line in the segment drawers, which change it to Top or
		/// Left before painting; FillSide, the dashed and dotted painters and SetStrokeColor treat
		/// any value other than Left, Right or Top as the bottom side.
		/// </summary>
		public enum BorderSide
		{
			Default,
			Left,
			Right,
			Top,
			Bottom
		}

		/// <summary>
		/// These values match the Style bytes of the border specifications and serve, cast to byte,
		/// as hashtable keys. A Hashtable compares boxed keys by type as well as value, so a boxed
		/// int 7 would not find an entry stored under byte 7; every lookup here casts to byte
		/// first.
		/// </summary>
		protected enum BorderStyleCode : byte
		{
			Inset = 1,
			Ridge = 2,
			Outset = 3,
			Double = 4,
			Dotted = 5,
			Dashed = 6,
			Solid = 7,
			Groove = 8
		}

		/// <summary>
		/// Every painter reads Canvas.CurrentDocument at the moment it runs, so replacing the
		/// output through Output redirects all later drawing.
		/// </summary>
		protected PageOutput Canvas;

		/// <summary>
		/// Style byte to CornerPainter; a style with no entry makes TryDrawCornerBorder and the
		/// merged-frame methods return false, so the caller falls back to per-side painting.
		/// </summary>
		protected System.Collections.Hashtable CornerPainters = new System.Collections.Hashtable();

		/// <summary>
		/// Style byte to SidePainter; a missing entry makes every caller skip that side or segment
		/// without error.
		/// </summary>
		protected System.Collections.Hashtable SidePainters = new System.Collections.Hashtable();

		protected double CircleKappa = 0.552;


		public BorderRenderer(PageOutput output)
		{
            Canvas = output;

            // Only Groove and Solid get a whole-frame painter. Groove uses the faded painter,
            // which paints the inner and outer thirds of the band and leaves the middle third
            // open, matching DrawGrooveBorder.
            CornerPainters[(byte)BorderStyleCode.Groove] = new CornerPainter(DrawFadedCorner);
            CornerPainters[(byte)BorderStyleCode.Solid] = new CornerPainter(DrawSolidCorner);

			// All eight codes get a side painter, so right after construction a lookup misses only
			// for bytes outside 1 to 8, such as 0.
			SidePainters[(byte) BorderStyleCode.Groove] = new SidePainter(DrawGrooveBorder);
			SidePainters[(byte) BorderStyleCode.Dashed] = new SidePainter(DrawDashedBorder);
			SidePainters[(byte) BorderStyleCode.Dotted] = new SidePainter(DrawDottedBorder);
			SidePainters[(byte) BorderStyleCode.Ridge] = new SidePainter(DrawRidgeBorder);
			SidePainters[(byte) BorderStyleCode.Inset] = new SidePainter(DrawInsetBorder);
			SidePainters[(byte) BorderStyleCode.Outset] = new SidePainter(DrawOutsetBorder);
			SidePainters[(byte) BorderStyleCode.Double] = new SidePainter(DrawDoubleBorder);
			SidePainters[(byte) BorderStyleCode.Solid] = new SidePainter(DrawSolidBorder);
		}

		/// <summary>
		/// Swapping the output redirects all later painting.
		/// </summary>
		public PageOutput Output
		{
			get
			{
				return Canvas;				
			}
			set
			{
				Canvas = value;
			}
		}

		/// <summary>
		/// Two colors count as equal only when Equals holds and their Alpha values also match;
		/// first must not be null, since Equals is called on it.
		/// </summary>
		private bool ColorsEqual(IColor first, IColor second)
		{
			return first.Equals(second) && first.Alpha == second.Alpha;
		}

		/// <summary>
		/// Draws the four borders of one box from spacing (style, color and length per side),
		/// placed at origin. When all four colors match it first tries a single frame through
		/// TryDrawCornerBorder and returns if that succeeds. Otherwise each side with a registered
		/// style is filled between inner and outer bounds, with dotted sides handled specially.
		/// </summary>
		public void DrawCellBorder(Point2D origin, FlowBox inner, FlowBox outer, BoxSpacing spacing)
		{			
			// Packs the four logical side colors with the writing mode; the per-side calls below
			// read them back as Left, Right, Top and Bottom.
			BoxArea colors = new BoxArea(outer.WritingMode, spacing.Before.Color, spacing.After.Color, spacing.Start.Color, spacing.End.Color);

			// All four colors must match, alpha included, before the single-frame path is tried;
			// the chain compares the BoxArea members in the order Width, Start, Height, End.
			bool sameColor =
				ColorsEqual((IColor)colors.Width, (IColor)colors.Start) &&
				ColorsEqual((IColor)colors.Start, (IColor)colors.Height) &&
				ColorsEqual((IColor)colors.Height, (IColor)colors.End);

			// TryDrawCornerBorder also returns true for a fully transparent color, so such a
			// border draws nothing and skips the per-side pass. It returns false when the styles
			// differ, when the style has no corner painter, or when the painter returns false, and
			// then the sides are drawn one by one.
			if (sameColor)
				if (TryDrawCornerBorder(origin, inner, outer, spacing, (IColor)colors.Width))
					return;

			// These copies are adjusted for the non-dotted sides; the dotted branches below call
			// GetBoundsAt again instead of using them.
			Rectangle2 innerBounds = inner.GetBoundsAt(origin);
			Rectangle2 outerBounds = outer.GetBoundsAt(origin);

			// A dotted side is painted as round dots along its midline rather than as a mitered
			// band, so its inner edge is moved onto its outer edge here. The neighbouring sides
			// then get square ends that reach the full corner: with Left dotted, the Top polygon
			// runs from (outer.Left, outer.Top) straight down to (outer.Left, inner.Top) instead
			// of slanting in to inner.Left.
			if (spacing.Left.Style == (byte)BorderStyleCode.Dotted)
			{
				innerBounds.Left = outerBounds.Left;
			}
			if (spacing.Right.Style == (byte)BorderStyleCode.Dotted)
			{
				innerBounds.Right = outerBounds.Right;
			}
			if (spacing.Top.Style == (byte)BorderStyleCode.Dotted)
			{
				innerBounds.Top = outerBounds.Top;
			}
			if (spacing.Bottom.Style == (byte)BorderStyleCode.Dotted)
			{
				innerBounds.Bottom = outerBounds.Bottom;
			}

			if (spacing.Left.Style == (byte)BorderStyleCode.Dotted)
			{
				innerBounds.Left = outerBounds.Left;
			}
			if (spacing.Right.Style == (byte)BorderStyleCode.Dotted)
			{
				innerBounds.Right = outerBounds.Right;
			}
			if (spacing.Top.Style == (byte)BorderStyleCode.Dotted)
			{
				innerBounds.Top = outerBounds.Top;
			}
			if (spacing.Bottom.Style == (byte)BorderStyleCode.Dotted)
			{
				innerBounds.Bottom = outerBounds.Bottom;
			}
			
			// A side is drawn only if its style byte has a registered painter; a missing entry
			// leaves that side blank.
			if (SidePainters.Contains((byte)spacing.Left.Style))
			{
				// The dotted painter gets unadjusted rectangles, because after the adjustment
				// above its own thickness (inner.Left minus outer.Left) would be zero and it would
				// draw nothing.
				if (spacing.Left.Style == (byte)BorderStyleCode.Dotted)
				{
					((SidePainter)SidePainters[(byte)spacing.Left.Style])(inner.GetBoundsAt(origin), outer.GetBoundsAt(origin), (IColor)colors.Left, BorderSide.Left);
				}
				else
				{
					((SidePainter)SidePainters[(byte)spacing.Left.Style])(innerBounds, outerBounds, (IColor)colors.Left, BorderSide.Left);
				}
			}
			if (SidePainters.Contains((byte)spacing.Right.Style))
			{
				if (spacing.Right.Style == (byte)BorderStyleCode.Dotted)
				{
					((SidePainter)SidePainters[(byte)spacing.Right.Style])(inner.GetBoundsAt(origin), outer.GetBoundsAt(origin), (IColor)colors.Right, BorderSide.Right);
				}
				else
				{
					((SidePainter)SidePainters[(byte)spacing.Right.Style])(innerBounds, outerBounds, (IColor)colors.Right, BorderSide.Right);
				}
			}
			if (SidePainters.Contains((byte)spacing.Top.Style))
			{
				if (spacing.Top.Style == (byte)BorderStyleCode.Dotted)
				{
					((SidePainter)SidePainters[(byte)spacing.Top.Style])(inner.GetBoundsAt(origin), outer.GetBoundsAt(origin), (IColor)colors.Top, BorderSide.Top);
				}
				else
				{
					((SidePainter)SidePainters[(byte)spacing.Top.Style])(innerBounds, outerBounds, (IColor)colors.Top, BorderSide.Top);
				}
			}
			if (SidePainters.Contains((byte)spacing.Bottom.Style))
			{
				if (spacing.Bottom.Style == (byte)BorderStyleCode.Dotted)
				{
					((SidePainter)SidePainters[(byte)spacing.Bottom.Style])(inner.GetBoundsAt(origin), outer.GetBoundsAt(origin), (IColor)colors.Bottom, BorderSide.Bottom);
				}
				else
				{
					((SidePainter)SidePainters[(byte)spacing.Bottom.Style])(innerBounds, outerBounds, (IColor)colors.Bottom, BorderSide.Bottom);
				}
			}

		}

		/* Render Table Borders */

		public void DrawRowBorders(TableBodyArea table)
		{
			/* Cell Borders */

			int rowCount = table.RowAreas.RowCount();

			// Draws the borders of a table whose cells carry their own border specifications, in
			// three passes over table.RowAreas: vertical boundaries between columns, the line
			// under the header row, then horizontal boundaries between rows. Each pass merges
			// neighbouring cells whose border SameAs the first border of the run into one
			// rectangle, drawn by DrawHorizontalEdge or DrawVerticalEdge, so a run is painted once
			// instead of once per cell.
			int columnCount = table.Grid.ColumnCountValue;

			// Find The cell-Columns

			for (int column = -1; column < columnCount; column++)
			{
				// Boundary column lies between grid columns column and column + 1; -1 is the outer
				// left edge and columnCount - 1 the outer right edge. forward means the run
				// follows the left cell's End border, otherwise the right cell's Start border.
				// first, last and firstBorder describe the open run, and span is how many rows the
				// current cell covers.
				bool forward;
				InlineArea next, first;
				BorderSpecification firstBorder;
				InlineArea left, right, last;
				bool lastForward;
				int span;

				bool spanned = false;
				int row = -1;

				// First we will find cell that are in not in the last row and have cells below them
				// in the same column (A) (not rowspanning)
				// or that are in the last row
				// if there is no cell then
				// Continue with the cells in a column if the B cell is rowspanning
				// but the first cell that we found is not rowspanning (A)

				do
				{
					// Scans down the boundary for its first usable row. A left cell is kept only
					// when FindCell reports it spanned or it is marked IsFirstRow; a right cell is
					// dropped when reported spanned. The scan stops at the first row with either
					// cell, or once row reaches rowCount.
					row++;
					left = table.RowAreas.FindCell(row, column, true, ref spanned);

					if (left != null && !spanned && !left.Owner.IsFirstRow)
						left = null;

					right = table.RowAreas.FindCell(row, column + 1, true, ref spanned);
					if (spanned)
						right = null;
				}
				while (left == null && right == null && row < rowCount);

				if (left != null || right != null)
				{
					// A cell is open on this boundary when it does not end (left) or start (right)
					// there. A run starts only if no open cell lacks a partner on the other side
					// and the two cells are not both open.
					bool leftOpen = left != null && !left.Owner.EndsHere;
					bool rightOpen = right != null && !right.Owner.StartsHere;

					if ((!leftOpen || right != null) &&
						(!rightOpen || left != null) &&
						(!leftOpen || !rightOpen))
					{
						// When both cells touch the boundary, the one spanning more rows leads,
						// and ties go to the left cell: left RowSpanValue 3 against right 2 gives
						// forward. Otherwise the left cell leads when it ends here or when there
						// is no right cell.
						if (left != null && left.Owner.EndsHere && right != null && right.Owner.StartsHere)
							forward = left.Owner.RowSpanValue >= right.Owner.RowSpanValue;
						else
							forward = left != null && left.Owner.EndsHere || right == null;

						// isFirst marks a run starting in the topmost row; it is cleared as soon
						// as any run is flushed or replaced.
						bool isFirst = row == 0; // first row of the column

						if (forward)
						{
							 // B for A-B and C for C-D are however cells that come first from left to right				
							first = last = left;
							
							// Later cells join the run only while their border SameAs this leading
							// specification.
							firstBorder = left.Owner.BoxSpan.End;							
							lastForward = forward = true;
							span = left.Owner.RowSpanValue;
							
							// A zero row span ends work on this whole boundary, because continue
							// moves the for loop on to the next column boundary.
							if (left.Owner.RowSpanValue == 0)
								continue;
						}
						else
						{
							first = last = right;
							firstBorder = right.Owner.BoxSpan.Start;
							forward = lastForward = false;
							span = right.Owner.RowSpanValue;
							if (right.Owner.RowSpanValue == 0)
								continue;
						}

						// skipped records that the previous lookup missed and the side was
						// switched; two misses in a row close the run.
						bool skipped = false;

						// This is row-span Algorhytm
						// It finds is there a series of cell on the left column
						// that they have the same length as first cell from the top
						// So it can render row-span border in one step
						while (row + span < rowCount)
						{

							// Looks span rows further down, in the left column when forward and in
							// the right column otherwise, filtering with the same rules as the
							// initial scan; zero row span counts as no cell.
							next = table.RowAreas.FindCell(row + span, column + ((forward) ? 0 : 1), true, ref spanned);

							if (next != null && next.Owner.RowSpanValue == 0)
								next = null;

							if (next != null)
							{
								if (forward && (!spanned && !next.Owner.IsFirstRow))
									next = null;
								if (!forward && spanned)
									next = null;
							}

							// On a first miss only the side is switched and the same row is tried
							// again. On a second miss the run is drawn, cleared, and span grows by
							// one, so the next lookup lands one row lower; skipped toggles on both
							// paths.
							if (next == null)
							{
								
								if (!skipped)
									forward = !forward;
								else
								{
									if (first != null)
										DrawHorizontalEdge(first, last, lastForward, isFirst, false, column == -1 || column == columnCount - 1);

									first = null;
									firstBorder = null;

									isFirst = false;
									span++;
								}
								skipped = !skipped;
								continue;
							}							

							// A found cell extends the walk only if it touches the boundary on the
							// current side; otherwise the side is switched for the next lookup.
							if ((forward && next.Owner.EndsHere) || (!forward && next.Owner.StartsHere))
							{
								BorderSpecification nextBorder = forward ? next.Owner.BoxSpan.End : next.Owner.BoxSpan.Start;

								// A different border closes the current run through
								// DrawHorizontalEdge and starts a new one at this cell; a matching
								// border just extends the run, so last moves down while first
								// stays.
								if (first == null || !nextBorder.SameAs(firstBorder))
								{
									if (first != null)
										DrawHorizontalEdge(first, last, lastForward, isFirst, false, column == -1 || column == columnCount - 1);

									first = next;
									firstBorder = nextBorder;

									isFirst = false;
								}

								// Moves past the previous cell and takes the new cell's span: from
								// row 0 with span 2, row becomes 2, and a new span of 3 puts the
								// next lookup at row 5.
								row += span;

								span = next.Owner.RowSpanValue;
								last = next;
								lastForward = forward;
							}
							else
							{
								forward = !forward;
							}
						}

						// The run still open when the walk reaches rowCount is drawn with isLast
						// set.
						if (first != null)
							DrawHorizontalEdge(first, last, lastForward, isFirst, true, column == -1 || column == columnCount - 1);
					}
				}

			}

			// A HeaderRowIndex of -1 means there is no header. Otherwise the header row's bottom
			// line is drawn as runs of equal After borders, walking right by ColumnSpanValue,
			// always with the interior extension (isOuter false).
			if (table.Grid.HeaderRowIndex != -1)
			{
				Row headerRow = table.RowAreas.GetRow(table.Grid.HeaderRowIndex);
				if (headerRow != null)
				{

					bool spanned = false;

					int span;

					InlineArea first, next, previous;
					BorderSpecification firstBorder;
					int column = -1;
					do
					{
						column++;
						// Finds, from column 0, the first header cell that FindCell reports
						// spanned or that is marked IsTrailing.
						previous = table.RowAreas.FindCell(table.Grid.HeaderRowIndex, column, false, ref spanned);

						if (previous != null && !spanned && !previous.Owner.IsTrailing)
							previous = null;

					} while (previous == null && column < columnCount);


					// A first cell with zero column span skips the whole header line.
					if (previous != null && previous.Owner.ColumnSpanValue > 0)
					{
						bool isFirst = column == 0;

						first = previous;
						firstBorder = previous.Owner.BoxSpan.After;
						span = previous.Owner.ColumnSpanValue;

						while (column + span < columnCount)
						{
							next = table.RowAreas.FindCell(table.Grid.HeaderRowIndex, column + span, false, ref spanned);

							// Cells that are neither spanned nor trailing, and cells with zero
							// column span, count as gaps; a gap flushes the run and moves one
							// column on through span++.
							if ((next != null && !spanned && !next.Owner.IsTrailing) || 
								(next != null && next.Owner.ColumnSpanValue == 0))
								next = null;
							
							if (next == null)
							{
								if (first != null)
								{
									DrawVerticalEdge(first, previous, true, isFirst, false, false);
								}

								first = null;
								firstBorder = null;

								isFirst = false;
								span++;
							}
							else
							{
								BorderSpecification nextBorder = next.Owner.BoxSpan.After;

								if (first == null || !nextBorder.SameAs(firstBorder))
								{
									if (first != null)
									{
										DrawVerticalEdge(first, previous, true, isFirst, false, false);
									}

									first = next;
									firstBorder = nextBorder;

									isFirst = false;
								}

								// Moves column past the previous cell; previous plays the role
								// that last has in the other passes.
								column += span;

								span = next.Owner.ColumnSpanValue;
								previous = next;
							}
						}

						if (first != null)
							DrawVerticalEdge(first, previous, true, isFirst, true, false);
					}
				}
			}

			/* Row Borders */

			for (int row = -1; row < rowCount; row++)
			{
				// Boundary row lies between grid rows row and row + 1, with -1 as the top edge and
				// rowCount - 1 as the bottom. This pass mirrors the column pass with rows and
				// columns swapped: above uses IsTrailing and EndAligned, below uses StartAligned,
				// the run border is After when forward and Before otherwise, and cells advance by
				// ColumnSpanValue.
				bool forward;
				InlineArea next, first;
				BorderSpecification firstBorder;
				InlineArea above, below, last;
				bool lastForward;
				int span;

				bool spanned = false;
				int column = -1;

				// First we will find cell that are not in the last column and have cells
				// in the same row (A)
				// if there was no found the algorithm will find cell that is in the last column
				// and with no item next to it
				// in the next step we will try to find cells in a row where the current cell
				// forms colspan - "oposite from rowspan"
				// Then we set the cell to last pointer
				// Then we will continue with the next cell if (A) is true
				// or if the cell is last in row

				do
				{
					column++;
					// Scans right for the first column with an above cell that is spanned or
					// trailing, or a below cell that is not spanned.
					above = table.RowAreas.FindCell(row, column, false, ref spanned);

					if (above != null && !spanned && !above.Owner.IsTrailing)
						above = null;

					below = table.RowAreas.FindCell(row + 1, column, false, ref spanned);
					if (spanned)
						below = null;
				}
				while (above == null && below == null && column < columnCount);

				if (above != null || below != null)
				{
					bool aboveOpen = above != null && !above.Owner.EndAligned;
					bool belowOpen = below != null && !below.Owner.StartAligned;

					if ((!aboveOpen || below != null) &&
						(!belowOpen || above != null) &&
						(!aboveOpen || !belowOpen))
					{
												
						bool isFirst = column == 0;

						// Ties on column span go to the cell above: above spanning 2 columns and
						// below 1 makes the run follow the above cell's After border.
						if (above != null && above.Owner.EndAligned && below != null && below.Owner.StartAligned)
							forward = above.Owner.ColumnSpanValue >= below.Owner.ColumnSpanValue;
						else
							forward = above != null && above.Owner.EndAligned || below == null;


						if (forward)
						{
							// B for A-B and C for C-D are however cells that come first from left to right				
							first = last = above;
							firstBorder = above.Owner.BoxSpan.After;
							lastForward = forward = true;
							span = above.Owner.ColumnSpanValue;
							if (above.Owner.ColumnSpanValue == 0)
								continue;
						}
						else
						{
							first = last = below;
							firstBorder = below.Owner.BoxSpan.Before;
							forward = lastForward = false;
							span = below.Owner.ColumnSpanValue;
							if (below.Owner.ColumnSpanValue == 0)
								continue;
						}


						bool skipped = false;

						// This is col-span Algorhytm
						while (column + span < columnCount)
						{
																
							// Looks span columns to the right, in the row above when forward and
							// in the row below otherwise.
							next = table.RowAreas.FindCell(row + ((forward) ? 0 : 1), column + span, false, ref spanned);
							
							if (next != null && next.Owner.ColumnSpanValue == 0)
								next = null;

							if (next != null)
							{
								if (forward && (!spanned && !next.Owner.IsTrailing))
									next = null;
								if (!forward && spanned)
									next = null;
							}

							if (next == null)
							{
								
								if (!skipped)
									forward = !forward;
								else
								{
									if (first != null)
										DrawVerticalEdge(first, last, lastForward, isFirst, false, row == -1 || row == rowCount - 1);

									first = null;
									firstBorder = null;

									isFirst = false;
									span++;
								}
								skipped = !skipped;
								continue;
							}
							

							// The run continues only through cells aligned with the boundary on
							// the current side; a matching After or Before border extends it, and
							// a different one flushes it through DrawVerticalEdge.
							if ((forward && next.Owner.EndAligned) || (!forward && next.Owner.StartAligned))
							{
								BorderSpecification nextBorder = forward ? next.Owner.BoxSpan.After : next.Owner.BoxSpan.Before;

								if (first == null || !nextBorder.SameAs(firstBorder))
								{
									if (first != null)
										DrawVerticalEdge(first, last, lastForward, isFirst, false, row == -1 || row == rowCount - 1);

									first = next;
									firstBorder = nextBorder;

									isFirst = false;
								}

								column += span;

								span = next.Owner.ColumnSpanValue;
								last = next;
								lastForward = forward;
							}
							else
							{
								forward = !forward;
							}
						}

						// isOuter is set for the top and bottom boundaries, so only interior lines
						// get the extra border length.
						if (first != null)
							DrawVerticalEdge(first, last, lastForward, isFirst, true, row == -1 || row == rowCount - 1);
					}
				}

			}

		}



		/* Row-span Render Algorhytm */

		protected void DrawHorizontalEdge(InlineArea first, InlineArea last, bool forward, bool isFirst, bool isLast, bool isOuter)
		{
			// Fills one vertical run of cell borders as a single rectangle, from the top of
			// first's outer area down to the bottom of last's. It uses last's End border painted
			// as Right when forward, and its Start border painted as Left otherwise.
			BorderSpecification border = (forward) ? last.Owner.BoxSpan.End : last.Owner.BoxSpan.Start;

			// Only the top of first is used; the run's width and bottom come from last.
			Rectangle2 firstBounds = first.Placement.OuterArea.GetBoundsAt(first.Center);

			Rectangle2 inner = last.Placement.FinalArea.GetBoundsAt(last.Center);
			Rectangle2 outer = last.Placement.OuterArea.GetBoundsAt(last.Center);

            // Inner and outer now share both top and bottom, so FillSide produces a plain
            // rectangle without slanted corners, spanning every cell of the run.
            outer.Top = firstBounds.Top;
			inner.Bottom = outer.Bottom;
			inner.Top = firstBounds.Top;

			// Interior boundaries widen the band by border.Length past the cell's outer edge:
			// outer.Right 120 with a 2 unit border becomes 122. The outer left and right
			// boundaries of the table stay within the cell.
			if (!isOuter)
			{
				if (forward)
					outer.Right += border.Length;
				else
					outer.Left -= border.Length;
			}

			// Styles without a side painter are skipped silently.
			if (SidePainters.Contains((byte)border.Style))
			{
				((SidePainter)SidePainters[(byte)border.Style])(inner, outer, border.Color,
					(forward) ? BorderSide.Right : BorderSide.Left);
			} 
		}

		/* Col-span Render Algorhytm */
		// We will draw big rectengle instead of somehow complicated logic
		// to prevent overlapping colours

		protected void DrawVerticalEdge(InlineArea first, InlineArea last, bool forward, bool isFirst, bool isLast, bool isOuter)
		{
			// Fills one horizontal run as a single rectangle, from the left of first's outer area
			// to the right of last's. It uses last's After border painted as Bottom when forward,
			// and its Before border painted as Top otherwise.
			BorderSpecification border = (forward) ? last.Owner.BoxSpan.After : last.Owner.BoxSpan.Before;

			Rectangle2 firstBounds = first.Placement.OuterArea.GetBoundsAt(first.Center);

			Rectangle2 inner = last.Placement.FinalArea.GetBoundsAt(last.Center);
			Rectangle2 outer = last.Placement.OuterArea.GetBoundsAt(last.Center);

			outer.Left = firstBounds.Left;
            inner.Right = outer.Right;
			inner.Left = firstBounds.Left;
            
			// With y growing upward, lowering outer.Bottom (forward) or raising outer.Top
			// (otherwise) extends the band by border.Length beyond the cell; only interior
			// boundaries get this.
			if (!isOuter)
			{
				if (forward)
					outer.Bottom -= border.Length;
				else
					outer.Top += border.Length;
			}

			if (SidePainters.Contains((byte)border.Style))
			{
				((SidePainter)SidePainters[(byte)border.Style])(inner, outer, border.Color,
					(forward) ? BorderSide.Bottom : BorderSide.Top);
			}

		}



		/// <summary>
		/// Draws collapsed-model table borders from the resolver's edge grid rather than from the
		/// cell boxes. Lines run from firstRow to lastRow; EndEdges[i, j] gives the horizontal
		/// piece on line i over column j, and StartEdges[i, j] the vertical piece on line j beside
		/// row i. The horizontal pass must run first, because it fills isRightShift and rowTops for
		/// the vertical pass. Horizontal positions come from layout.columnPositions, relative to
		/// the row bounds, and RowHeights gives each line's spacing.
		/// </summary>
		public void DrawCollapsedBorders(CollapsedTableArea table, Point2D origin)
		{
			/* Cell Borders */
			CollapsedTableArea.CollapsedBorderResolver layout = table.Grid;

			// The first group's first Row fixes tableLeft and rowTops[0].
			RowGroup group = table.RowAreas.Groups[0] as RowGroup;
			Row row = group.Rows[0] as Row;

			Rectangle2 bounds = row.Placement.OuterArea.GetBoundsAt(row.Center);
			double tableLeft = bounds.Left;

			int groupIndex = 0;
			int rowInGroup = 0;
			int rowCount = table.RowAreas.RowCount ();
			// rowTops holds one y value per line: slot 0 is the first row's top, later slots a
			// following row's top plus half that line's RowHeights, and the last slot a row
			// bottom.
			double[] rowTops = new double[rowCount + 1];

			rowTops[0] = bounds.Top;

			int columnCount = layout.ColumnCountValue;

			// firstRow comes from the first row's ColumnIndex, or from the first row of the second
			// group when there is a header and RowAreas.Count exceeds one.
			int firstRow = row.ColumnIndex;

			if (layout.HasHeader && table.RowAreas.Count > 1)
				firstRow = ((table.RowAreas.Groups[1] as RowGroup).Rows[0] as Row).ColumnIndex;

			int lastRow = table.RowAreas.RowCount () + firstRow;
			if (layout.HasHeader) 
				lastRow -= layout.HeaderRowIndex + 1;

			// When TryDrawMergedBorder has already drawn the outer frame, merged is 1 and both
			// passes leave out their first and last lines.
			int merged = (TryDrawMergedBorder(table, layout, origin, firstRow, lastRow)) ? 1 : 0;

			// isRightShift[i, j] is set per grid node during the horizontal pass. The vertical
			// pass reads it to decide whether a vertical run may continue through that node and
			// where its ends fall.
			bool[,] isRightShift = new bool[lastRow + 1, columnCount + 1];

			// With a header the loop starts at 0 and jumps from HeaderRowIndex + 1 straight to
			// firstRow: with HeaderRowIndex 0 and firstRow 3, i becomes 2 and the increment lands
			// on 3. The jump bypasses the row advance below.
			for (int i = (layout.HasHeader) ? 0 : firstRow; i <= lastRow; i++)
			{
				if (layout.HasHeader && i == layout.HeaderRowIndex + 1 && layout.HeaderRowIndex + 1 != firstRow)
				{
					i = firstRow - 1;
				}
				else
				{
				if (!(i < ((layout.HasHeader) ? 0 : firstRow) + merged || i > lastRow - merged))
				{

					// The top line is painted as Top and the bottom line as Bottom, which fixes
					// where DrawHorizontalSegment places the band against RowHeights; interior
					// lines stay Default.
					BorderSide side = BorderSide.Default;
					if (i == ((layout.HasHeader) ? 0 : firstRow))
					{
						side = BorderSide.Top;
					} 
					else if (i == lastRow)
					{
						side = BorderSide.Bottom;
					}

					// startPending is true while no segment is open; segmentStart is the open
					// segment's left x, relative to the row bounds.
					bool startPending = true;
					double segmentStart = 0.0;

					// shift is used beacuse in some cases the cell
					// isn't drawn where the cell is or the length is the same

					bool firstShared;

					// A segment opening at column 0 reaches left over the vertical border at its
					// start node unless that node is shared.
					isRightShift[i, 0] = firstShared = 
						IsSharedSegment(i, 0, firstRow, lastRow, layout);
						
					bool shiftLeft = !firstShared;
					BorderSpecification border = null;

					// Walks the columns of line i, opening a segment at a non-empty piece and
					// closing it where the piece changes or the node forces a break.
					for (int j = 0; j < columnCount; j++)
					{
						// Render Left boarder segments

						if (startPending)
						{
							// With no open segment, a non-empty piece opens one. With shiftLeft it
							// starts half the wider vertical border to the left: position 50 and
							// widths 2 and 4 give 48. Otherwise it starts half that node's own
							// vertical width to the right: width 2 gives 51.
							border = layout.Grid.EndEdges[i, j];
							
							if (!BorderSpecification.IsEmpty(border))
							{
								double offset = 0.0;
								
								if (shiftLeft)								
									offset = -GetHalfAdjacentWidth(i, j, firstRow, lastRow, layout);
								else 
									offset = 
										(((object)layout.Grid.StartEdges[(i < lastRow) ? i : i - 1, j] != null)?
										layout.Grid.StartEdges[(i < lastRow) ? i : i - 1, j].Length : 0) / 2;
								

								segmentStart = layout.columnPositions[j] + offset;

								startPending = false;
							}
							else
							{
								// An empty piece leaves no segment but still marks both nodes:
								// edge columns, nodes beside another empty piece and shared nodes
								// count as shifted, the bottom line's right node too, and
								// shiftLeft becomes the opposite of the right node's flag. The
								// test j == 0 || j == columnCount - 1 comes first, so the j - 1
								// and j + 1 indexes stay in range.
								isRightShift[i, j] = ((j == 0 || j == columnCount - 1) ||
									(BorderSpecification.IsEmpty(layout.Grid.EndEdges[i, j + 1]) || 
									 BorderSpecification.IsEmpty(layout.Grid.EndEdges[i, j - 1])) ||
									IsSharedSegment(i, j, firstRow, lastRow, layout));

								isRightShift[i, j + 1] = ((j + 1 == columnCount) || 
									(i == lastRow)) ||
									IsSharedSegment(i, j + 1, firstRow, lastRow, layout);
								shiftLeft = !isRightShift[i, j + 1];
							}
						}
						else
						{
							// Render Right Boarder segments

							isRightShift[i, j] = IsSharedSegment(i, j, firstRow, lastRow, layout);
							
							// With a segment open, it ends at node j when the piece there is empty
							// or has a different border. It also ends when the border is the same
							// but the node is shared and its vertical border IsAtLeast the open
							// one; the walk then restarts from the same column.
							bool segmentEnds = false;
							shiftLeft = false;

							bool isEmpty = BorderSpecification.IsEmpty(layout.Grid.EndEdges[i, j]);

							if (!isEmpty)
							{
								if (border.SameAs(layout.Grid.EndEdges[i, j]))
								{
									isRightShift[i, j] = isRightShift[i, j] && layout.Grid.StartEdges[i, j].IsAtLeast(border);
									segmentEnds = isRightShift[i, j];
								}
								else
								{
									segmentEnds = true;
								}

								if (segmentEnds)
								{
									if (isRightShift[i, j])
										shiftLeft = false;
									else
										shiftLeft = true;
								}
							}
							else
							{
								segmentEnds = true;
							}

							if (segmentEnds)
							{
								double halfWidth = GetHalfAdjacentWidth(i, j, firstRow, lastRow, layout);
								// At a non-empty piece either shiftLeft or isRightShift is set, so
								// the end moves left by half the wider vertical border. At an
								// empty piece it moves left only when the node is shifted, and
								// right otherwise: position 100 with half width 1.5 gives 98.5 or
								// 101.5.
								double segmentEnd = layout.columnPositions[j] + halfWidth * ((shiftLeft ||
									isRightShift[i, j]) ? -1 : 1);

								DrawHorizontalSegment(border, segmentStart, segmentEnd, bounds, layout.Grid.RowHeights[i],
									side);

								startPending = true;

								// Stepping j back makes the next iteration open a new segment at
								// this same column, using the piece that broke the previous one.
								if (!isEmpty) j--; // Select next one - segment is broken

                            }
						}

                        // A segment still open after the last column ends at the right table edge.
                        if (j == columnCount - 1 && !startPending)
						{
							double halfWidth = GetHalfAdjacentWidth(i, j + 1, firstRow, lastRow, layout);
							bool lastShared;
							isRightShift[i, columnCount] = lastShared =
								IsSharedSegment(i, columnCount, firstRow, lastRow, layout);
							// The end moves in by half the vertical width when the right edge node
							// is shared, and out by that half otherwise.
							double segmentEnd = layout.columnPositions[columnCount] + (halfWidth) * (lastShared ? -1 : 1);

							DrawHorizontalSegment(border, segmentStart, segmentEnd, bounds, layout.Grid.RowHeights[i],
								side);

						}
					}
				}

				// Shift to the new cell as needed
				
				if (++rowInGroup >= group.Children.Count)
				{
					// Crossing into the next group resets rowInGroup. When no group is left,
					// groupIndex equals the group count, the update below is skipped, and bounds
					// keeps the last row.
					if (++groupIndex < table.RowAreas.Groups.Count)
					{
						group = table.RowAreas.Groups[groupIndex] as RowGroup;
						rowInGroup = 0;
					}
				}

				if (groupIndex < table.RowAreas.Groups.Count)
				{
					row = group.Rows[rowInGroup] as Row;
						
					bounds = row.Placement.OuterArea.GetBoundsAt(row.Center);
				
						// Maps line i + 1 to its rowTops slot. Without a header the slot is i + 1
						// - firstRow. With one, lines up to the header keep their index and body
						// lines follow the header: HeaderRowIndex 0, firstRow 3 and i = 3 give 4 -
						// 3 + 1 = 2.
						int topIndex = (i + 1);
						if (layout.HasHeader)
						{
							topIndex += ((i <= layout.HeaderRowIndex) ? 0 : -firstRow + layout.HeaderRowIndex + 1);
						}
						else
						{ 
							topIndex -= firstRow;
						}

						// Stores the next row's top plus half of the next line's RowHeights; the
						// vertical pass adds or subtracts half of RowHeights again to place
						// segment ends.
						rowTops[topIndex] = bounds.Top +
							layout.Grid.RowHeights[i + 1] / 2;

                    }

					// Just before the bottom line, the last slot receives the Bottom of the
					// current bounds; the vertical pass closes its open segments from this slot.
					if (i == lastRow - 1) // Save last value
					{
						rowTops[lastRow - firstRow + ((layout.HasHeader) ? layout.HeaderRowIndex + 1 : 0)] = bounds.Bottom;
					}
        
				}
			}

			// Render Vertical

			for (int j = merged; j <= columnCount - merged; j++)
			{

				BorderSide side = BorderSide.Default;
				if (j == 0)
				{
					side = BorderSide.Left;
				} 
				else if (j == columnCount)
				{
					side = BorderSide.Right;
				}

				// Same open-segment state as the horizontal pass, but segmentStart and segment
				// ends are y values.
				bool startPending = true;
				
                double segmentStart = 0.0;

				BorderSpecification border = null;

				bool segmentEnds;

				// Rows run to lastRow - 1, each holding the vertical pieces between line i and
				// line i + 1, with the same header jump as the horizontal pass.
				for (int i = (layout.HasHeader) ? 0 : firstRow; i < lastRow; i++)
				{

					if (layout.HasHeader && i == layout.HeaderRowIndex + 1 && layout.HeaderRowIndex + 1 != firstRow)
					{
						i = firstRow - 1;
					}
					else
					{
					// Uses the same slot mapping as the horizontal pass, applied to row i itself,
					// so rowTops[topIndex] is the y recorded for line i.
					int topIndex = i;

					if (layout.HasHeader)
					{
						topIndex += (i <= layout.HeaderRowIndex) ? 0 : -firstRow + layout.HeaderRowIndex + 1;
					}
					else
					{
						topIndex -= firstRow;
					}

					if (startPending)
					{
						// A non-empty StartEdges piece opens a segment. At a node that is not
						// shifted, the start drops below the horizontal border at that node, whose
						// width comes from EndEdges[i, j], or from column j - 1 at the right edge
						// or when that width is zero. At a shifted node the start sits at the
						// line's y plus half its RowHeights: rowTops 200 with RowHeights 2 gives
						// 201.
						border = layout.Grid.StartEdges[i, j];

						if (!BorderSpecification.IsEmpty(border))
						{
							if (!isRightShift[i, j])
							{
								double adjacent = ((object)layout.Grid.EndEdges[i, j - ((j == columnCount) ? 1 : 0)] != null) ?
									layout.Grid.EndEdges[i, j - ((j == columnCount) ? 1 : 0)].Length : 0;

								if (adjacent == 0 && j > 0 && 
									((object)layout.Grid.EndEdges[i, j - 1] != null))
									adjacent = layout.Grid.EndEdges[i, j - 1].Length;

								segmentStart = rowTops[topIndex] - adjacent +
									layout.Grid.RowHeights[i] / 2;
							}
							else
							{
								
								segmentStart = rowTops[topIndex] + layout.Grid.RowHeights[i] / 2;
							}

							startPending = false;
						}
					}
					else
					{
						segmentEnds = false;

						bool isEmpty = BorderSpecification.IsEmpty(layout.Grid.StartEdges[i, j]);

						// An open segment ends at a node when the piece there is empty, has a
						// different border, or the node is not shifted, so vertical runs pass only
						// through nodes marked in isRightShift.
						segmentEnds = isEmpty ||
							!border.SameAs(layout.Grid.StartEdges[i, j]) ||
							!isRightShift[i, j];

						if (segmentEnds)
						{

							double segmentEnd = 0.0;
							// At a shifted node the end lies half a RowHeights below the line's y;
							// otherwise it lies half a RowHeights above.
							if (isRightShift[i, j])
							{
								segmentEnd = rowTops[topIndex] - layout.Grid.RowHeights[i] / 2;
							}
							else
							{
								segmentEnd = rowTops[topIndex] + layout.Grid.RowHeights[i] / 2;
							}

							// Vertical positions are absolute, so tableLeft is added here, whereas
							// the horizontal pass hands row bounds to DrawHorizontalSegment.
							DrawVerticalSegment(border, segmentStart, segmentEnd, layout.columnPositions[j] + tableLeft, side);

							startPending = true;
							// When the piece was not empty, stepping i back reopens a segment at
							// the same row.
							if (!isEmpty)
								i--;
						}

					}

					// A segment still open at the last row runs to the last rowTops slot plus the
					// table's After length.
					if (i == lastRow - 1 && !startPending)
					{

						double segmentEnd = rowTops[lastRow - firstRow +
							((layout.HasHeader) ? layout.HeaderRowIndex + 1 : 0)]
							+ table.Placement.Lengths.After.Length;

						DrawVerticalSegment(border, segmentStart,
							segmentEnd,
							layout.columnPositions[j] + tableLeft, side);
					}

					}
				}

			}


		}

		/// <summary>
		/// Draws the outer frame in one corner-painter call when every outer piece matches the
		/// first top piece: the top line (firstRow) and bottom line (lastRow) across all columns,
		/// and the left and right pieces of every row, must be non-null and SameAs it. It returns
		/// false when any check fails or when the style has no corner painter, and only a true
		/// result lets the caller leave out the outer lines.
		/// </summary>
		protected bool TryDrawMergedBorder(CollapsedTableArea table, CollapsedTableArea.CollapsedBorderResolver layout, Point2D origin, int firstRow, int lastRow)
		{
			// Check if the cells are the same colors and if they are advance the
			// raster rendering beacuse it create smoother borders

			BorderSpecification border = layout.Grid.EndEdges[firstRow, 0];

			if ((object)border == null || BorderSpecification.IsEmpty(border))
				return false;

			/* First and last must consist with row value to use raster renderer */

			int j;
			for (j = 0; j < layout.ColumnCountValue; j++)
			{
				BorderSpecification top = layout.Grid.EndEdges[firstRow, j];
				BorderSpecification bottom = layout.Grid.EndEdges[lastRow, j];
				if ((object)top == null || (object)bottom == null ||
					!top.SameAs(border) || !bottom.SameAs(border))
					return false;

			}
			/* Firsts and last in the column must consost with the same value
				for id to use fast raster rendering */
			int i;
			// The row check starts at 0 in both cases, with the same header jump as the drawing
			// passes.
			for (i = 0; i < lastRow; i++)
			{
				if (layout.HasHeader && i == layout.HeaderRowIndex + 1 && layout.HeaderRowIndex + 1 != firstRow)
					i = firstRow - 1;
				else
				{
					BorderSpecification left = layout.Grid.StartEdges[i, 0];
					BorderSpecification right = layout.Grid.StartEdges[i, layout.ColumnCountValue];

					if ((object)left == null || (object)right == null || !left.SameAs(border) || 
						!right.SameAs(border))
						return false;
				}
			}


			// Works on a clone of the table's border area. Each of the four extents is reduced by
			// half the border length, so a 2 unit border takes 1 off Start, End, CrossStart and
			// CrossEnd.
			FlowBox box = table.Placement.BorderArea.Clone() as FlowBox;



			box.CrossStart -= border.Length / 2;
			box.CrossEnd -= border.Length / 2;

			box.Start -= border.Length / 2;
			box.End -= border.Length / 2;

			// When the style has no frame painter, false is returned and the segment passes draw
			// the outline.
			if (!CornerPainters.ContainsKey((byte)border.Style))
				return false;

			// The clone serves as the inner box and the owner's padded area as the outer one.
			// uniform is forced to true, so the registered painters take their stroked-rectangle
			// branch.
			if (CornerPainters.ContainsKey((byte)border.Style))
			{

				CornerPainter painter = (CornerPainter)CornerPainters[(byte)border.Style];

				painter(origin, box, layout.Owner.Placement.PaddedArea,
					true, border.Color);
				
			}

			return true;
		}

		/// <summary>
		/// Returns half the wider of the two vertical pieces meeting a line at a node: the piece on
		/// row (taken only above the bottom line) and the piece on the previous row, or on the
		/// header row for the first body line under a header. Missing pieces count as 0, so widths
		/// 3 and 1 give 1.5.
		/// </summary>
		protected double GetHalfAdjacentWidth(int row, int column, int firstRow, int lastRow, 
			CollapsedTableArea.CollapsedBorderResolver layout)
		{
			double current = (row < lastRow && (object)layout.Grid.StartEdges[row, column] != null)
				? layout.Grid.StartEdges[row, column].Length : 0.0;

			double previous;

			if (!layout.HasHeader)
			{
				previous = (row > firstRow && (object)layout.Grid.StartEdges[row - 1, column] != null)
					? layout.Grid.StartEdges[row - 1, column].Length : 0.0;
			}
			else
			{
				int k = (row == firstRow) ? layout.HeaderRowIndex : row - 1;

				previous = (row > 0 && (object)layout.Grid.StartEdges[k, column] != null)
					? layout.Grid.StartEdges[k, column].Length : 0.0;
			}

			return System.Math.Max(current, previous) / 2;

		}

		/// <summary>
		/// A node is shared when the line lies strictly between the top and bottom lines (after row
		/// 0 under a header) and the vertical pieces on both sides of it are not empty and equal by
		/// Equals rather than SameAs. The drawing passes let vertical runs pass through shared
		/// nodes.
		/// </summary>
		protected bool IsSharedSegment(int row, int column, int firstRow, int lastRow, 
			CollapsedTableArea.CollapsedBorderResolver layout)
		{
			if (!layout.HasHeader)
				return row > firstRow && row < lastRow
					&& (object)layout.Grid.StartEdges[row, column] != null
					&& (object)layout.Grid.StartEdges[row - 1, column] != null
					&& !BorderSpecification.IsEmpty(layout.Grid.StartEdges[row, column])
					&& layout.Grid.StartEdges[row, column].Equals(layout.Grid.StartEdges[row - 1, column]);

            int k = (row == firstRow) ? layout.HeaderRowIndex : row - 1;

			return row > 0 && row < lastRow
				&& (object)layout.Grid.StartEdges[row, column] != null
				&& (object)layout.Grid.StartEdges[row, column] != null
				&& !BorderSpecification.IsEmpty(layout.Grid.StartEdges[k, column])
				&& layout.Grid.StartEdges[row, column].Equals(layout.Grid.StartEdges[k, column]);

		}

        /// <summary>
        /// Builds the band for one horizontal piece from the row bounds and hands it to the side
        /// painter. In all three branches the band is border.Length thick; x runs from start to
        /// end, measured from bounds.Left.
        /// </summary>
        protected void DrawHorizontalSegment(BorderSpecification border, double start, double end, Rectangle2 bounds,
						  double spacing, BorderSide side)
		{
			Rectangle2 outer = new Rectangle2(bounds);
			Rectangle2 inner = new Rectangle2(outer);

			// indent is 0, so start and end pass through unchanged.
			double indent = 0;

			start += indent;
			end -= indent;

			// Interior lines sit RowHeights above the row top: Top 100, spacing 2 and length 1
			// give outer.Top 102 and inner.Top 101. The top line's band ends half the spacing
			// above Top, and the bottom line's band ends half the spacing above Bottom and reaches
			// border.Length below that.
			if (side == BorderSide.Default)
			{
				outer.Top += spacing;
				inner.Top += spacing - border.Length;
			}
			else if (side == BorderSide.Top)
			{
				outer.Top += spacing / 2;
				inner.Top -= (border.Length - spacing / 2);
			}
			else
			{
				outer.Bottom -= (border.Length - spacing / 2);
				inner.Bottom += spacing / 2;
			}
			inner.Left += start;
			outer.Left += start;

			// Right is set from Left so the width is end - start: start 10 and end 60 on
			// bounds.Left 5 give 15 to 65.
			inner.Right = outer.Right = outer.Left + end - start;

            // Interior lines are painted with the Top side rule; both rectangles share Left and
            // Right, so the fill has square ends.
            if (side == BorderSide.Default)
			{
				side = BorderSide.Top;
			}

			if (SidePainters.Contains((byte)border.Style))
			{
				((SidePainter)SidePainters[(byte)border.Style])(inner, outer, border.Color, side);
			}

		}

		/// <summary>
		/// Builds a band border.Length wide, centred on x = position, with start as its top and end
		/// as its bottom, using the (left, bottom, right, top) argument order also seen in
		/// InterpolateBounds. For Right the band lies between inner.Right and outer.Right,
		/// otherwise between outer.Left and inner.Left: position 50 with length 2 gives 49 to 51.
		/// </summary>
		protected void DrawVerticalSegment(BorderSpecification border, double start, double end, double position, 
			BorderSide side)
		{
			Rectangle2 outer = null;
			Rectangle2 inner = null;

			double indent = 0;

			start -= indent;
			end += indent;

			if (side == BorderSide.Right)
			{
				outer = new Rectangle2(position - border.Length, end, position + border.Length / 2,
					start);
				inner = new Rectangle2(position - border.Length, end,
					position - border.Length / 2, start);
			}
			else
			{
				outer = new Rectangle2(position - border.Length / 2, end,
					position + border.Length, start);
				inner = new Rectangle2(position + border.Length / 2, end, position + border.Length,
					start);
			}

			
			// Interior vertical lines are painted as Left, using the band built in the else branch
			// above.
			if (side == BorderSide.Default)
			{
				side = BorderSide.Left;
			}

			if (SidePainters.Contains((byte)border.Style))
			{
				((SidePainter)SidePainters[(byte)border.Style])(inner, outer, border.Color, side);
			}

		}
		


		/// <summary>
		/// Same two-pass grid walk as DrawCollapsedBorders, for a SeparateTableArea and its
		/// BorderGridBuilder, using the Alt helpers. The same order applies: the horizontal pass
		/// fills isRightShift and rowTops before the vertical pass reads them.
		/// </summary>
		public void DrawSimpleBorders(SeparateTableArea table, Point2D origin)
		{
			SeparateTableArea.BorderGridBuilder layout = table.Grid;

			RowGroup group = table.RowAreas.Groups[0] as RowGroup;
			Row row = group.Rows[0] as Row;

			Rectangle2 bounds = row.Placement.OuterArea.GetBoundsAt(row.Center);
			double tableLeft = bounds.Left;

			int groupIndex = 0;
			int rowInGroup = 0;
			int rowCount = table.RowAreas.RowCount ();
			double[] rowTops = new double[rowCount + 1];

			rowTops[0] = bounds.Top;

			int columnCount = layout.ColumnCountValue;

			int firstRow = row.ColumnIndex;

			if (layout.HasHeader && table.RowAreas.Count > 1)
				firstRow = ((table.RowAreas.Groups[1] as RowGroup).Rows[0] as Row).ColumnIndex;

			int lastRow = table.RowAreas.RowCount () + firstRow;
			if (layout.HasHeader) 
				lastRow -= layout.HeaderRowIndex + 1;

			// On success, TryDrawMergedBorderAlt has drawn the outer frame, and both passes leave
			// out their first and last lines.
			int merged = (TryDrawMergedBorderAlt(table, layout, origin, firstRow, lastRow)) ? 1 : 0;

			bool[,] isRightShift = new bool[lastRow + 1, columnCount + 1];

			for (int i = (layout.HasHeader) ? 0 : firstRow; i <= lastRow; i++)
			{
				if (layout.HasHeader && i == layout.HeaderRowIndex + 1 && layout.HeaderRowIndex + 1 != firstRow)
				{
					i = firstRow - 1;
				}
				else
				{
				if (!(i < ((layout.HasHeader) ? 0 : firstRow) + merged || i > lastRow - merged))
				{

					BorderSide side = BorderSide.Default;
					if (i == ((layout.HasHeader) ? 0 : firstRow))
					{
						side = BorderSide.Top;
					} 
					else if (i == lastRow)
					{
						side = BorderSide.Bottom;
					}

					bool startPending = true;
					double segmentStart = 0.0;

					// shift is used beacuse in some cases the cell
					// isn't drawn where the cell is or the length is the same

					bool firstShared;

					isRightShift[i, 0] = firstShared = 
						IsSharedSegmentAlt(i, 0, firstRow, lastRow, layout);
						
					bool shiftLeft = !firstShared;
					BorderSpecification border = null;

					// Same segment rules as the collapsed walk: EndEdges supplies the line pieces
					// and StartEdges the vertical widths at the nodes.
					for (int j = 0; j < columnCount; j++)
					{
						// Render Left boarder segments

						if (startPending)
						{
							border = layout.Grid.EndEdges[i, j];
							
							if (!BorderSpecification.IsEmpty(border))
							{
								double offset = 0.0;
								
								if (shiftLeft)								
									offset = -GetHalfAdjacentWidthAlt(i, j, firstRow, lastRow, layout);
								else 
									offset = 
										(((object)layout.Grid.StartEdges[(i < lastRow) ? i : i - 1, j] != null)?
										layout.Grid.StartEdges[(i < lastRow) ? i : i - 1, j].Length : 0) / 2;
								

								segmentStart = layout.columnPositions[j] + offset;

								startPending = false;
							}
							else
							{
								isRightShift[i, j] = ((j == 0 || j == columnCount - 1) ||
									(BorderSpecification.IsEmpty(layout.Grid.EndEdges[i, j + 1]) || 
									 BorderSpecification.IsEmpty(layout.Grid.EndEdges[i, j - 1])) ||
									IsSharedSegmentAlt(i, j, firstRow, lastRow, layout));

								isRightShift[i, j + 1] = ((j + 1 == columnCount) || 
									(i == lastRow)) ||
									IsSharedSegmentAlt(i, j + 1, firstRow, lastRow, layout);
								shiftLeft = !isRightShift[i, j + 1];
							}
						}
						else
						{
							// Render Right Boarder segments

							isRightShift[i, j] = IsSharedSegmentAlt(i, j, firstRow, lastRow, layout);
							
							bool segmentEnds = false;
							shiftLeft = false;

							bool isEmpty = BorderSpecification.IsEmpty(layout.Grid.EndEdges[i, j]);

							if (!isEmpty)
							{
								if (border.SameAs(layout.Grid.EndEdges[i, j]))
								{
									// A matching border ends the segment only at a shared node
									// whose vertical border IsAtLeast the open one.
									isRightShift[i, j] = isRightShift[i, j] && layout.Grid.StartEdges[i, j].IsAtLeast(border);
									segmentEnds = isRightShift[i, j];
								}
								else
								{
									segmentEnds = true;
								}

								if (segmentEnds)
								{
									if (isRightShift[i, j])
										shiftLeft = false;
									else
										shiftLeft = true;
								}
							}
							else
							{
								segmentEnds = true;
							}

							if (segmentEnds)
							{
								double halfWidth = GetHalfAdjacentWidthAlt(i, j, firstRow, lastRow, layout);
								double segmentEnd = layout.columnPositions[j] + halfWidth * ((shiftLeft ||
									isRightShift[i, j]) ? -1 : 1);

								DrawHorizontalSegment(border, segmentStart, segmentEnd, bounds, layout.Grid.RowHeights[i],
									side);

								startPending = true;

								// Reopens at the same column with the piece that broke the
								// segment.
								if (!isEmpty) j--; // Select next one - segment is broken

                            }
						}

                        if (j == columnCount - 1 && !startPending)
						{
							double halfWidth = GetHalfAdjacentWidthAlt(i, j + 1, firstRow, lastRow, layout);
							bool lastShared;
							isRightShift[i, columnCount] = lastShared =
								IsSharedSegmentAlt(i, columnCount, firstRow, lastRow, layout);
							double segmentEnd = layout.columnPositions[columnCount] + (halfWidth) * (lastShared ? -1 : 1);

							DrawHorizontalSegment(border, segmentStart, segmentEnd, bounds, layout.Grid.RowHeights[i],
								side);

						}
					}
				}

				// Shift to the new cell as needed
				
				if (++rowInGroup >= group.Children.Count)
				{
					if (++groupIndex < table.RowAreas.Groups.Count)
					{
						group = table.RowAreas.Groups[groupIndex] as RowGroup;
						rowInGroup = 0;
					}
				}

				if (groupIndex < table.RowAreas.Groups.Count)
				{
					row = group.Rows[rowInGroup] as Row;
						
					bounds = row.Placement.OuterArea.GetBoundsAt(row.Center);
				
						int topIndex = (i + 1);
						if (layout.HasHeader)
						{
							topIndex += ((i <= layout.HeaderRowIndex) ? 0 : -firstRow + layout.HeaderRowIndex + 1);
						}
						else
						{ 
							topIndex -= firstRow;
						}

						// Same rowTops slot mapping as the collapsed pass.
						rowTops[topIndex] = bounds.Top +
							layout.Grid.RowHeights[i + 1] / 2;

                    }

					if (i == lastRow - 1) // Save last value
					{
						rowTops[lastRow - firstRow + ((layout.HasHeader) ? layout.HeaderRowIndex + 1 : 0)] = bounds.Bottom;
					}
        
				}
			}

			// Render Vertical

			for (int j = merged; j <= columnCount - merged; j++)
			{

				BorderSide side = BorderSide.Default;
				if (j == 0)
				{
					side = BorderSide.Left;
				} 
				else if (j == columnCount)
				{
					side = BorderSide.Right;
				}

				bool startPending = true;
                
				double segmentStart = 0.0;

				BorderSpecification border = null;

				bool segmentEnds;

				for (int i = (layout.HasHeader) ? 0 : firstRow; i < lastRow; i++)
				{

					if (layout.HasHeader && i == layout.HeaderRowIndex + 1 && layout.HeaderRowIndex + 1 != firstRow)
					{
						i = firstRow - 1;
					}
					else
					{
					int topIndex = i;

					if (layout.HasHeader)
					{
						topIndex += (i <= layout.HeaderRowIndex) ? 0 : -firstRow + layout.HeaderRowIndex + 1;
					}
					else
					{
						topIndex -= firstRow;
					}

					if (startPending)
					{
						border = layout.Grid.StartEdges[i, j];

						if (!BorderSpecification.IsEmpty(border))
						{
							if (!isRightShift[i, j])
							{
								double adjacent = ((object)layout.Grid.EndEdges[i, j - ((j == columnCount) ? 1 : 0)] != null) ?
									layout.Grid.EndEdges[i, j - ((j == columnCount) ? 1 : 0)].Length : 0;

								if (adjacent == 0 && j > 0 && 
									((object)layout.Grid.EndEdges[i, j - 1] != null))
									adjacent = layout.Grid.EndEdges[i, j - 1].Length;

								segmentStart = rowTops[topIndex] - adjacent +
									layout.Grid.RowHeights[i] / 2;
							}
							else
							{
								
								segmentStart = rowTops[topIndex] + layout.Grid.RowHeights[i] / 2;
							}

							startPending = false;
						}
					}
					else
					{
						segmentEnds = false;

						bool isEmpty = BorderSpecification.IsEmpty(layout.Grid.StartEdges[i, j]);

						segmentEnds = isEmpty ||
							!border.SameAs(layout.Grid.StartEdges[i, j]) ||
							!isRightShift[i, j];

						if (segmentEnds)
						{

							double segmentEnd = 0.0;
							if (isRightShift[i, j])
							{
								segmentEnd = rowTops[topIndex] - layout.Grid.RowHeights[i] / 2;
							}
							else
							{
								segmentEnd = rowTops[topIndex] + layout.Grid.RowHeights[i] / 2;
							}

							DrawVerticalSegment(border, segmentStart, segmentEnd, layout.columnPositions[j] + tableLeft, side);

							startPending = true;
							if (!isEmpty)
								i--;
						}

					}

					// A segment still open at the last row is closed using this table's After
					// length.
					if (i == lastRow - 1 && !startPending)
					{

						double segmentEnd = rowTops[lastRow - firstRow +
							((layout.HasHeader) ? layout.HeaderRowIndex + 1 : 0)]
							+ table.Placement.Lengths.After.Length;

						DrawVerticalSegment(border, segmentStart,
							segmentEnd,
							layout.columnPositions[j] + tableLeft, side);
					}

					}
				}

			}
		}

		/// <summary>
		/// Same outer-frame check and single corner-painter call as TryDrawMergedBorder, reading
		/// the BorderGridBuilder's edges.
		/// </summary>
		protected bool TryDrawMergedBorderAlt(SeparateTableArea table, SeparateTableArea.BorderGridBuilder layout,
						  Point2D origin, int firstRow, int lastRow)
		{
			// Check if the cells are the same colors and if they are advance the
			// raster rendering beacuse it create smoother borders

			BorderSpecification border = layout.Grid.EndEdges[firstRow, 0];

			if ((object)border == null || BorderSpecification.IsEmpty(border))
				return false;

			/* First and last must consist with row value to use raster renderer */

			int j;
			for (j = 0; j < layout.ColumnCountValue; j++)
			{
				BorderSpecification top = layout.Grid.EndEdges[firstRow, j];
				BorderSpecification bottom = layout.Grid.EndEdges[lastRow, j];
				if ((object)top == null || (object)bottom == null ||
					!top.SameAs(border) || !bottom.SameAs(border))
					return false;

			}
			/* Firsts and last in the column must consost with the same value
				for id to use fast raster rendering */
			int i;
			for (i = 0; i < lastRow; i++)
			{
				if (layout.HasHeader && i == layout.HeaderRowIndex + 1 && layout.HeaderRowIndex + 1 != firstRow)
					i = firstRow - 1;
				else
				{
					BorderSpecification left = layout.Grid.StartEdges[i, 0];
					BorderSpecification right = layout.Grid.StartEdges[i, layout.ColumnCountValue];

					if ((object)left == null || (object)right == null || !left.SameAs(border) || 
						!right.SameAs(border))
						return false;
				}
			}

			FlowBox box = table.Placement.BorderArea.Clone() as FlowBox;



			box.CrossStart -= border.Length / 2;
			box.CrossEnd -= border.Length / 2;

			box.Start -= border.Length / 2;
			box.End -= border.Length / 2;

			// Returns false before painting when the style has no corner painter, leaving the
			// reduced clone unused.
			if (!CornerPainters.ContainsKey((byte)border.Style))
				return false;

			if (CornerPainters.ContainsKey((byte)border.Style))
			{

				CornerPainter painter = (CornerPainter)CornerPainters[(byte)border.Style];

				painter(origin, box, layout.Owner.Placement.PaddedArea,
					true, border.Color);
				
			}

			return true;
		}

		/// <summary>
		/// Same half-width rule as GetHalfAdjacentWidth, applied to BorderGridBuilder edges.
		/// </summary>
		protected double GetHalfAdjacentWidthAlt(int row, int column, int firstRow, int lastRow, 
			SeparateTableArea.BorderGridBuilder layout)
		{
			double current = (row < lastRow && (object)layout.Grid.StartEdges[row, column] != null)
				? layout.Grid.StartEdges[row, column].Length : 0;

			double previous;

			if (!layout.HasHeader)
			{
				previous = (row > firstRow && (object)layout.Grid.StartEdges[row - 1, column] != null)
					? layout.Grid.StartEdges[row - 1, column].Length : 0;
			}
			else
			{
				int previousRow = (row == firstRow) ? layout.HeaderRowIndex : row - 1;

				previous = (row > 0 && (object)layout.Grid.StartEdges[previousRow, column] != null)
					? layout.Grid.StartEdges[previousRow, column].Length : 0;
			}

			return System.Math.Max(current, previous) / 2;

		}

		/// <summary>
		/// Same shared-node rule as IsSharedSegment, applied to BorderGridBuilder edges.
		/// </summary>
		protected bool IsSharedSegmentAlt(int row, int column, int firstRow, int lastRow, 
			SeparateTableArea.BorderGridBuilder layout)
		{
			if (!layout.HasHeader)
				return row > firstRow && row < lastRow
					&& (object)layout.Grid.StartEdges[row, column] != null
					&& (object)layout.Grid.StartEdges[row - 1, column] != null
					&& !BorderSpecification.IsEmpty(layout.Grid.StartEdges[row, column])
					&& layout.Grid.StartEdges[row, column].Equals(layout.Grid.StartEdges[row - 1, column]);

            int previousRow = (row == firstRow) ? layout.HeaderRowIndex : row - 1;

			return row > 0 && row < lastRow
				&& (object)layout.Grid.StartEdges[row, column] != null
				&& (object)layout.Grid.StartEdges[row, column] != null
				&& !BorderSpecification.IsEmpty(layout.Grid.StartEdges[previousRow, column])
				&& layout.Grid.StartEdges[row, column].Equals(layout.Grid.StartEdges[previousRow, column]);

		}

		/// <summary>
		/// Adds one closed quadrilateral to the current path, joining the outer and inner edges of
		/// a side corner to corner, so differing inner and outer lengths give slanted (mitered)
		/// ends. It only builds the path; the caller sets the color and paints. Any side other than
		/// Left, Right or Top is built as Bottom.
		/// </summary>
		private void FillSide(Rectangle2 inner, Rectangle2 outer, BorderSide side)
		{
			BorderSide current = side;
			switch (current)
			{
				case BorderSide.Left:
					Canvas.CurrentDocument.MoveTo(outer.Left, outer.Bottom).LineTo(outer.Left, outer.Top).LineTo(inner.Left, inner.Top).LineTo(inner.Left, inner.Bottom).ClosePath();					
					break;
				case BorderSide.Right:
					Canvas.CurrentDocument.MoveTo(outer.Right, outer.Bottom).LineTo(outer.Right, outer.Top).LineTo(inner.Right, inner.Top).LineTo(inner.Right, inner.Bottom).ClosePath();					
					break;
				case BorderSide.Top:
					Canvas.CurrentDocument.MoveTo(outer.Right, outer.Top).LineTo(outer.Left, outer.Top).LineTo(inner.Left, inner.Top).LineTo(inner.Right, inner.Top).ClosePath();					
					break;
				default:
					Canvas.CurrentDocument.MoveTo(outer.Right, outer.Bottom).LineTo(outer.Left, outer.Bottom).LineTo(inner.Left, inner.Bottom).LineTo(inner.Right, inner.Bottom).ClosePath();					
					break;
			}			
		}

		/// <summary>
		/// Returns a new rectangle with each edge moved from toward to by ratio: Left 0 toward -3
		/// at ratio 1/3 gives -1. The painters use 1/3 and 2/3 to cut a band into thirds.
		/// </summary>
		public static Rectangle2 InterpolateRect(Rectangle2 from, Rectangle2 to, double ratio)
		{
			Rectangle2 result = new Rectangle2(from);
			result.Right += (to.Right - from.Right) * ratio;
			result.Left += (to.Left - from.Left) * ratio;
			result.Top += (to.Top - from.Top) * ratio;
			result.Bottom += (to.Bottom - from.Bottom) * ratio;
			return result;
		}

		/// <summary>
		/// Paints dashes along the midline of the band, plus solid blocks at both ends that fill
		/// the mitered corners. length is the mean of the inner and outer side lengths, and width
		/// is the band thickness.
		/// </summary>
		public bool DrawDashedBorder(Rectangle2 inner, Rectangle2 outer, IColor color, BorderSide side)
		{            
			Canvas.CurrentDocument.SetFillColor(color);
			double width;
			double length;
			double offset;
			double dash;
			double gap;
			int count;
			double rest;
			BorderSide current = side;
			switch (current)
			{
				case BorderSide.Left:
					offset = (outer.Top - inner.Top) / 2.0;
					length = (inner.Height + outer.Height) * 0.5;
					width = inner.Left - outer.Left;
					break;
				case BorderSide.Right:
					offset = (outer.Top - inner.Top) / 2.0;
					length = (inner.Height + outer.Height) * 0.5;
					width = outer.Right - inner.Right;
					break;
				case BorderSide.Top:
					offset = (inner.Left - outer.Left) / 2.0;
					length = (inner.Width + outer.Width) * 0.5;
					width = outer.Top - inner.Top;
					break;
				default:
					offset = (inner.Left - outer.Left) / 2.0;
					length = (inner.Width + outer.Width) * 0.5;
					width = inner.Bottom - outer.Bottom;
					break;
			}
			// A zero-thickness side draws nothing.
			if (width == 0.0)
			{
				return true;
			}
			// The dash is 2 × width + 2 and the gap width + 1, so width 1 gives 4 and 2.
			dash = GetOuterGap(width);
			gap = GetInnerGap(width);
			if (length > gap + dash)
			{
				// count is at least 1 here because length exceeds one dash plus gap, and the
				// leftover is spread over the gaps: length 20, dash 4 and gap 2 give count 3, rest
				// 2 and gap 2 + 2/3.
				count = (int)(length / (dash + gap));
				rest = length - count * (gap + dash);
				gap += (rest / count);
				offset += dash / 2.0;
				Canvas.CurrentDocument.SetStrokeColor(color);
				switch (current)
				{
					case BorderSide.Left:
						// Each end gets a filled block running from the mitered corner to half a
						// dash inward of the mean end line. A line of the band's width then runs
						// along the midline between those two points, with dash array dash, gap,
						// dash.
						Canvas.CurrentDocument.MoveTo(inner.Left, inner.Top).LineTo(outer.Left, outer.Top).LineTo(outer.Left, (inner.Top + outer.Top - dash) * 0.5).LineTo(inner.Left, (inner.Top + outer.Top - dash) * 0.5).ClosePath().MoveTo(inner.Left, inner.Bottom).LineTo(outer.Left, outer.Bottom).LineTo(outer.Left, (inner.Bottom + outer.Bottom + dash) * 0.5).LineTo(inner.Left, (inner.Bottom + outer.Bottom + dash) * 0.5).ClosePath().PaintPath(PageFlags.Right).SetDashPattern(new double[]
						{
							dash,
							gap,
							dash
						}).SetLineWidth(width).MoveTo((inner.Left + outer.Left) * 0.5, (inner.Top + outer.Top - dash) * 0.5).LineTo((inner.Left + outer.Left) * 0.5, (inner.Bottom + outer.Bottom + dash) * 0.5);
						break;
					case BorderSide.Right:
						Canvas.CurrentDocument.MoveTo(inner.Right, inner.Top).LineTo(outer.Right, outer.Top).LineTo(outer.Right, (inner.Top + outer.Top - dash) * 0.5).LineTo(inner.Right, (inner.Top + outer.Top - dash) * 0.5).ClosePath().MoveTo(inner.Right, inner.Bottom).LineTo(outer.Right, outer.Bottom).LineTo(outer.Right, (inner.Bottom + outer.Bottom + dash) * 0.5).LineTo(inner.Right, (inner.Bottom + outer.Bottom + dash) * 0.5).ClosePath().PaintPath(PageFlags.Right).SetDashPattern(new double[]
						{
							dash,
							gap,
							dash
						}).SetLineWidth(width).MoveTo((inner.Right + outer.Right) * 0.5, (inner.Top + outer.Top - dash) * 0.5).LineTo((inner.Right + outer.Right) * 0.5, (inner.Bottom + outer.Bottom + dash) * 0.5);
						break;
					case BorderSide.Top:
						Canvas.CurrentDocument.MoveTo(inner.Right, inner.Top).LineTo(outer.Right, outer.Top).LineTo((inner.Right + outer.Right - dash) * 0.5, outer.Top).LineTo((inner.Right + outer.Right - dash) * 0.5, inner.Top).ClosePath().MoveTo(inner.Left, inner.Top).LineTo(outer.Left, outer.Top).LineTo((inner.Left + outer.Left + dash) * 0.5, outer.Top).LineTo((inner.Left + outer.Left + dash) * 0.5, inner.Top).ClosePath().PaintPath(PageFlags.Right).SetDashPattern(new double[]
						{
							dash,
							gap,
							dash
						}).SetLineWidth(width).MoveTo((inner.Left + outer.Left + dash) * 0.5, (inner.Top + outer.Top) * 0.5).LineTo((inner.Right + outer.Right - dash) * 0.5, (inner.Top + outer.Top) * 0.5);
						break;
					default:
						Canvas.CurrentDocument.MoveTo(inner.Right, inner.Bottom).LineTo(outer.Right, outer.Bottom).LineTo((inner.Right + outer.Right - dash) * 0.5, outer.Bottom).LineTo((inner.Right + outer.Right - dash) * 0.5, inner.Bottom).ClosePath().MoveTo(inner.Left, inner.Bottom).LineTo(outer.Left, outer.Bottom).LineTo((inner.Left + outer.Left + dash) * 0.5, outer.Bottom).LineTo((inner.Left + outer.Left + dash) * 0.5, inner.Bottom).ClosePath().PaintPath(PageFlags.Right).SetDashPattern(new double[]
						{
							dash,
							gap,
							dash
						}).SetLineWidth(width).MoveTo((inner.Left + outer.Left + dash) * 0.5, (inner.Bottom + outer.Bottom) * 0.5).LineTo((inner.Right + outer.Right - dash) * 0.5, (inner.Bottom + outer.Bottom) * 0.5);
						break;
				}
				// Paints the dashed line, then clears the dash pattern so later lines are not
				// dashed.
				Canvas.CurrentDocument.PaintPath(PageFlags.Left).SetDashPattern(null);
			}
			else
			{
				// Too short for one dash and gap: only the two corner triangles are painted, and
				// the straight part of the side stays empty.
				Canvas.CurrentDocument.SetLineWidth(0.0);
				Canvas.CurrentDocument.SetStrokeColor(color);
				switch (current)
				{
					case BorderSide.Left:
						Canvas.CurrentDocument.MoveTo(inner.Left, inner.Top).LineTo(outer.Left, outer.Top).LineTo(outer.Left, inner.Top).ClosePath().MoveTo(inner.Left, inner.Bottom).LineTo(outer.Left, outer.Bottom).LineTo(outer.Left, inner.Bottom).ClosePath().PaintPath(PageFlags.Right);
						break;
					case BorderSide.Right:
						Canvas.CurrentDocument.MoveTo(inner.Right, inner.Top).LineTo(outer.Right, outer.Top).LineTo(outer.Right, inner.Top).ClosePath().MoveTo(inner.Right, inner.Bottom).LineTo(outer.Right, outer.Bottom).LineTo(outer.Right, inner.Bottom).ClosePath().PaintPath(PageFlags.Right);
						break;
					case BorderSide.Top:
						Canvas.CurrentDocument.MoveTo(inner.Right, inner.Top).LineTo(outer.Right, outer.Top).LineTo(inner.Right, outer.Top).ClosePath().MoveTo(inner.Left, inner.Top).LineTo(outer.Left, outer.Top).LineTo(inner.Left, outer.Top).ClosePath().PaintPath(PageFlags.Right);
						break;
					default:
						Canvas.CurrentDocument.MoveTo(inner.Right, inner.Bottom).LineTo(outer.Right, outer.Bottom).LineTo(inner.Right, outer.Bottom).ClosePath().MoveTo(inner.Left, inner.Bottom).LineTo(outer.Left, outer.Bottom).LineTo(inner.Left, outer.Bottom).ClosePath().PaintPath(PageFlags.Right);
						break;
				}
			}
			return true;
		}

		/// <summary>
		/// Draws round dots of diameter width along the band's midline, starting at the outer start
		/// of the side (the top for Left and Right, the left for Top and Bottom) and moving in
		/// direction.
		/// </summary>
		public bool DrawDottedBorder(Rectangle2 inner, Rectangle2 outer, IColor color, BorderSide side)
		{
			double width;
			double length;
			Point2D start;
			Point2D direction;
			BorderSide current = side;
			switch (current)
			{
				case BorderSide.Left:
					length = outer.Height;
					width = inner.Left - outer.Left;
					start = new Point2D((outer.Left + inner.Left) * 0.5, outer.Top);
					direction = new Point2D(0.0, -1.0);
					break;
				case BorderSide.Right:
					length = outer.Height;
					width = outer.Right - inner.Right;
					start = new Point2D((outer.Right + inner.Right) * 0.5, outer.Top);
					direction = new Point2D(0.0, -1.0);
					break;
				case BorderSide.Top:
					length = outer.Width;
					width = outer.Top - inner.Top;
					start = new Point2D(outer.Left, (inner.Top + outer.Top) * 0.5);
					direction = new Point2D(1.0, 0.0);
					break;
				default:
					length = outer.Width;
					width = inner.Bottom - outer.Bottom;
					start = new Point2D(outer.Left, (inner.Bottom + outer.Bottom) * 0.5);
					direction = new Point2D(1.0, 0.0);
					break;
			}
			Canvas.CurrentDocument.PaintPath(PageFlags.Right);
			double dot = width;
			double gap = width;
			// Zero width draws no dots.
			if (dot == 0.0)
			{
				return true;
			}
			Output.CurrentDocument.SetFillColor(color);
			if (length >= dot)
			{
				// count dot-gap pairs fit after the first dot, and the leftover is split into
				// count + 2 parts, one added to each gap and one kept as the lead-in extra. Width
				// 2 and length 21 give count 4, rest 3, gap 2.5, extra 0.5, and a line of 0.5 +
				// 4.5 × 4 + 2 = 20.5.
				int count = (int)((length - dot) / (dot + gap));
				double rest = length - dot - count * (dot + gap);
				gap += rest / (count + 2);
				double extra = rest / (count + 2);
				double[] savedDash = Canvas.CurrentDocument.State.DashArray;
				// Zero-length dashes with round caps show as dots spaced gap + dot apart; the
				// saved dash array and cap are restored after painting.
				Canvas.CurrentDocument.SetDashPattern(new double[]
				{
					0.0,
					gap + dot,
					extra + dot / 2.0
				});
				Canvas.CurrentDocument.SetLineWidth(width);
				Canvas.CurrentDocument.SetStrokeColor(color);
				LineCap savedCap = Canvas.CurrentDocument.State.LineCap;
				Canvas.CurrentDocument.SetLineCap(LineCap.Round);
				Canvas.CurrentDocument.MoveTo(start);
				Canvas.CurrentDocument.LineTo(start + (extra + (gap + dot) * count + dot) * direction);
				Canvas.CurrentDocument.PaintPath(PageFlags.Left);
				Canvas.CurrentDocument.SetDashPattern(savedDash);
				Canvas.CurrentDocument.SetLineCap(savedCap);
			}
			return true;
		}

		/// <summary>
		/// Fills the inner and outer thirds of the band in one color and leaves the middle third
		/// unpainted; both quadrilaterals go into one path before a single paint.
		/// </summary>
		public bool DrawGrooveBorder(Rectangle2 inner, Rectangle2 outer, IColor color, BorderSide side)
		{
			Canvas.CurrentDocument.SetFillColor(color);
			Canvas.CurrentDocument.SetStrokeColor(color);
			FillSide(inner, InterpolateRect(inner, outer, 0.3333333333333333), side);
			FillSide(InterpolateRect(inner, outer, 0.6666666666666666), outer, side);
			Canvas.CurrentDocument.PaintPath(PageFlags.Right);
			return true;
		}

		/// <summary>
		/// Chooses leadingColor for Left and Top and trailingColor for Right, Bottom and Default,
		/// setting the stroke color when stroke is true and the fill color otherwise; the painters
		/// here pass false.
		/// </summary>
		protected void SetStrokeColor(IColor leadingColor, IColor trailingColor, BorderSide side, bool stroke)
		{
			BorderSide current = side;
			switch (current)
			{
				case BorderSide.Left:
				case BorderSide.Top:
					if (stroke)
					{
						Canvas.CurrentDocument.SetStrokeColor(leadingColor);
						return;
					}
					Canvas.CurrentDocument.SetFillColor(leadingColor);
					return;
				case BorderSide.Right:
					break;
				default:
					if (stroke)
					{
						Canvas.CurrentDocument.SetStrokeColor(trailingColor);
						return;
					}
					Canvas.CurrentDocument.SetFillColor(trailingColor);
					return;
			}
			if (stroke)
			{
				Canvas.CurrentDocument.SetStrokeColor(trailingColor);
				return;
			}
			Canvas.CurrentDocument.SetFillColor(trailingColor);
		}

		/// <summary>
		/// Three bands: the inner third gets Opposite on Left and Top and Complement on Right and
		/// Bottom, the middle third gets color, and the outer third gets the pair swapped.
		/// </summary>
		public bool DrawRidgeBorder(Rectangle2 inner, Rectangle2 outer, IColor color, BorderSide side)
		{
			SetStrokeColor(color.Opposite, color.Complement, side, false);
			FillSide(inner, InterpolateRect(inner, outer, 0.3333333333333333), side);
			Canvas.CurrentDocument.PaintPath(PageFlags.Right);
			Canvas.CurrentDocument.SetFillColor(color);
			FillSide(InterpolateRect(inner, outer, 0.3333333333333333), InterpolateRect(inner, outer, 0.6666666666666666), side);
			Canvas.CurrentDocument.PaintPath(PageFlags.Right);
			SetStrokeColor(color.Complement, color.Opposite, side, false);
			FillSide(InterpolateRect(inner, outer, 0.6666666666666666), outer, side);
			Canvas.CurrentDocument.PaintPath(PageFlags.Right);
			return true;
		}

		/// <summary>
		/// A single fill with Complement on Left and Top and Opposite on Right and Bottom;
		/// DrawOutsetBorder swaps the pair.
		/// </summary>
		public bool DrawInsetBorder(Rectangle2 inner, Rectangle2 outer, IColor color, BorderSide side)
		{
			SetStrokeColor(color.Complement, color.Opposite, side, false);
			FillSide(inner, outer, side);
			Canvas.CurrentDocument.PaintPath(PageFlags.Right);
			return true;
		}

		public bool DrawOutsetBorder(Rectangle2 inner, Rectangle2 outer, IColor color, BorderSide side)
		{
			SetStrokeColor(color.Opposite, color.Complement, side, false);
			FillSide(inner, outer, side);
			Canvas.CurrentDocument.PaintPath(PageFlags.Right);
			return true;
		}

		/// <summary>
		/// Same three-band layout as DrawRidgeBorder, with the Complement and Opposite pairs in
		/// reverse order.
		/// </summary>
		public bool DrawDoubleBorder(Rectangle2 inner, Rectangle2 outer, IColor color, BorderSide side)
		{
			SetStrokeColor(color.Complement, color.Opposite, side, false);
			FillSide(inner, InterpolateRect(inner, outer, 0.3333333333333333), side);
			Canvas.CurrentDocument.PaintPath(PageFlags.Right);
			Canvas.CurrentDocument.SetFillColor(color);
			FillSide(InterpolateRect(inner, outer, 0.3333333333333333), InterpolateRect(inner, outer, 0.6666666666666666), side);
			Canvas.CurrentDocument.PaintPath(PageFlags.Right);
			SetStrokeColor(color.Opposite, color.Complement, side, false);
			FillSide(InterpolateRect(inner, outer, 0.6666666666666666), outer, side);
			Canvas.CurrentDocument.PaintPath(PageFlags.Right);
			return true;
		}

		/// <summary>
		/// Fills the whole band with color.
		/// </summary>
		public bool DrawSolidBorder(Rectangle2 inner, Rectangle2 outer, IColor color, BorderSide side)
		{
			Canvas.CurrentDocument.SetFillColor(color);
			FillSide(inner, outer, side);
			Canvas.CurrentDocument.PaintPath(PageFlags.Right);
			return true;
		}

		/// <summary>
		/// Tries to paint a cell as one frame. A fully transparent color returns true without
		/// drawing, which DrawCellBorder treats as done.
		/// </summary>
		public bool TryDrawCornerBorder(Point2D origin, FlowBox inner, FlowBox outer, BoxSpacing spacing, IColor color)
		{
			if (color.Alpha == 0.0)
			{
				return true;
			}
			// uniform holds when all four thicknesses (outer minus inner per extent) match: 1, 1,
			// 1, 1 is uniform, and 1, 2, 1, 1 is not.
			bool uniform = outer.CrossStart - inner.CrossStart == outer.Start - inner.Start
				&& outer.Start - inner.Start == outer.CrossEnd - inner.CrossEnd
				&& outer.CrossEnd - inner.CrossEnd == outer.End - inner.End;
			// Mixed styles leave style at -1, which the byte cast turns into 255 in the default
			// unchecked context. No constructor entry uses that key, so the lookup fails and the
			// method returns false.
			int style = -1;
			bool sameStyle = spacing.Before.Style == spacing.Start.Style
				&& spacing.Start.Style == spacing.After.Style
				&& spacing.After.Style == spacing.End.Style;
			if (sameStyle)
			{
				style = spacing.Before.Style;
			}
			if (CornerPainters.ContainsKey((byte)style) && ((CornerPainter)CornerPainters[(byte)style])(origin, inner, outer,
				uniform, color))
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Grows rect by amount on every side (Top up, Bottom down) and returns the same object it
		/// changed.
		/// </summary>
		public static Rectangle2 InflateRect(Rectangle2 rect, double amount)
		{
			rect.Left -= amount;
			rect.Right += amount;
			rect.Top += amount;
			rect.Bottom -= amount;
			return rect;
		}

		/// <summary>
		/// Dash length for a border width: 2 × width + 2, so width 2 gives 6.
		/// </summary>
		public static double GetOuterGap(double width)
		{
			return width * 2.0 + 2.0;
		}

		/// <summary>
		/// Gap length for a border width: width + 1, so width 2 gives 3.
		/// </summary>
		public static double GetInnerGap(double width)
		{
			return width + 1.0;
		}

		/// <summary>
		/// For a uniform thickness, strokes a dashed rectangle of width outer.Start - inner.Start
		/// centred on the band (the inner bounds inflated by half the width). It returns false
		/// otherwise, so a caller can fall back to per-side painting; the closing SetDashPattern
		/// passes a single 0 entry.
		/// </summary>
		public bool DrawCurvedCorner(Point2D origin, FlowBox inner, FlowBox outer, bool uniform, 
								IColor color)
		{
			if (uniform)
			{				
				double width = outer.Start - inner.Start;
				Canvas.CurrentDocument.SetLineWidth(width).SetStrokeColor(color).SetDashPattern(new double[]
				{
					GetOuterGap(width),
					GetInnerGap(width),
					0.0
				}).AddRectangle(InflateRect(inner.GetBoundsAt(origin), width * 0.5)).PaintPath(PageFlags.Left).SetDashPattern(new double[1]);
				return true;
			}
			return false;
		}

		/// <summary>
		/// Treats a FlowBox's Left, Bottom, Right and Top as offsets from origin, blending from and
		/// to by ratio into absolute bounds; ratio 0 gives from's bounds and 1 gives to's.
		/// </summary>
		public static Rectangle2 InterpolateBounds(Point2D origin, FlowBox from, FlowBox to, double ratio)
		{
			return new Rectangle2(origin.X - from.Left * (1.0 - ratio) - to.Left * ratio, origin.Y - from.Bottom * (1.0 - ratio) - to.Bottom * ratio, origin.X + from.Right * (1.0 - ratio) + to.Right * ratio, origin.Y + from.Top * (1.0 - ratio) + to.Top * ratio);
		}

		/// <summary>
		/// Uniform: strokes two rectangles of width w/3 inflated by w/6 and 5w/6, covering the
		/// inner and outer thirds and leaving the middle third open. Otherwise: adds the outer,
		/// 2/3, 1/3 and inner rectangles to one path and paints it with PageFlags.Center, as
		/// DrawSolidCorner's non-uniform branch does. Both branches return true.
		/// </summary>
		public bool DrawFadedCorner(Point2D origin, FlowBox inner, FlowBox outer, bool uniform, IColor color)
		{
			if (uniform)
			{
				double width = outer.Start - inner.Start;
				Canvas.CurrentDocument.SetLineWidth(width / 3.0).SetStrokeColor(color).AddRectangle(InflateRect(inner.GetBoundsAt(origin), width / 6.0)).AddRectangle(InflateRect(inner.GetBoundsAt(origin), width * 5.0 / 6.0)).PaintPath(PageFlags.Left);
			}
			else
			{
				Canvas.CurrentDocument.SetFillColor(color).SetLineWidth(0.0).AddRectangle(outer.GetBoundsAt(origin)).AddRectangle(InterpolateBounds(origin, inner, outer, 0.6666666666666666)).AddRectangle(InterpolateBounds(origin, inner, outer, 0.3333333333333333)).AddRectangle(inner.GetBoundsAt(origin)).PaintPath(PageFlags.Center);
			}
			return true;
		}

		/// <summary>
		/// Uniform: a single stroke of width w on the inner bounds inflated by w/2 covers the band
		/// from inner to inner + w, so w 3 centres the stroke 1.5 outside. Otherwise: the outer and
		/// inner rectangles go into one path painted with PageFlags.Center. Both branches return
		/// true.
		/// </summary>
		public bool DrawSolidCorner(Point2D origin, FlowBox inner, FlowBox outer, bool uniform, IColor color)
		{
			if (uniform)
			{
				double width = outer.Start - inner.Start;
				Canvas.CurrentDocument.SetLineWidth(width).SetStrokeColor(color).AddRectangle(InflateRect(inner.GetBoundsAt(origin), width * 0.5)).PaintPath(PageFlags.Left);
			}
			else
			{
				Canvas.CurrentDocument.SetFillColor(color).AddRectangle(outer.GetBoundsAt(origin)).AddRectangle(inner.GetBoundsAt(origin)).PaintPath(PageFlags.Center);
			}
			return true;
		}
	}
}
