/*
 * Lays out the header or footer rows of a table as cell boxes and reports the part's total height.
 * For each cell read from the table position, it narrows a cloned context to the cell's column
 * span minus spacing and borders, then creates and arranges a box. Each box is recorded twice: in
 * a CellGrid kept on Cells and in a TableLayoutState that is returned. Baseline shifts are then
 * evened out per row, row heights are summed after the leading space, and vertical alignment is
 * copied where edges are parallel. SetOffsets is the hook through which each cell box receives its
 * border and spacing insets.
 */
using System;
using Dalronia.Formatting.Contents;
using Dalronia.Formatting.Contents.Positions;
namespace Dalronia.Formatting.Layout
{
	using ArrangeContext = Dalronia.Formatting.ContextState;
	using Math = System.Math;
	using Measure = Dalronia.SideHelper;
	using TableContentPosition = Dalronia.Formatting.Contents.Positions.Fo.TableContentPosition;
	using ContentPosition = Dalronia.Formatting.Contents.Positions.Fo.ContentPosition;
	using TableContent = Dalronia.Formatting.Contents.Fo.TableContent;
	internal partial class LayoutBox : FormatNode.AreaBase
	{
		/// <summary>
		/// Y is the index of the part's first row in the table's full row list. So entry.Cell.Row +
		/// Y addresses table-wide rows, spacing and border grids, while cellArray and layout use
		/// the part-local row. Any part other than Header or Footer throws before anything is
		/// changed.
		/// </summary>
		private TableLayoutState LayoutPart(Dalronia.Formatting.Contents.ContentLayout partType, TableContentPosition position, ArrangeContext context, out double height)
		{
			int Y;
			Dalronia.Collections.CellGrid<CellItem<LayoutBox.CellItem>> cellArray;
			TableLayoutState layout;
			LayoutBox cellBox;
			switch (partType)
			{
				case Dalronia.Formatting.Contents.ContentLayout.Header:
                    {
                        Y = 0;
                        // Replaces any header grid built by an earlier call; the grid is filled
                        // below as cells are laid out.
                        Cells.HeaderCells =
                            new Dalronia.Collections.CellGrid<CellItem<LayoutBox.CellItem>>(position.Table.HeaderRows, position.Table.Columns, false);
                        cellArray = Cells.HeaderCells;
                        layout = new TableLayoutState(position.Table.HeaderRows, position.Table.Columns);
                        break;
                    }
				case Dalronia.Formatting.Contents.ContentLayout.Footer:
                    {
                        // Footer rows come after all header and body rows; e.g. 2 header rows and
                        // 10 body rows put footer row 0 at table row 12.
                        Y = position.Table.HeaderRows + position.Table.BodyRows;
                        Cells.FooterCells =
                            new Dalronia.Collections.CellGrid<CellItem<LayoutBox.CellItem>>(position.Table.FooterRows, position.Table.Columns, false);
                        cellArray = Cells.FooterCells;
                        layout = new TableLayoutState(position.Table.FooterRows, position.Table.Columns);
                        break;
                    }
				default:
                    throw new ArgumentException("partType");
			}
			foreach (TableContentPosition.CellEntry entry in position.ReadPart(partType))
			{
			    if (Options.IsTransparent)
			    {
			        // In transparent mode the node is swapped in place on the cell entry before
			        // its box is created.
			        entry.Cell.Node = Options.ResolveNode(entry.Cell.Node);
			    }
				ArrangeContext cellContext = context.Clone(false);
				// offset and width start from the column-size values at the cell's start column
				// and at the column just past its span; both are then trimmed for spacing and
				// borders.
				double offset = GetRelativeValue(entry.Cell.Column, position.Table.ColumnLayout.Sizes);
				double width = GetRelativeValue(entry.Cell.Column + entry.Cell.ColumnSpan, position.Table.ColumnLayout.Sizes) - offset;
				double W = 0;
				double endBorder = 0;
				// HFRow rows put half the spacing on each side. The first column gets another half
				// plus the table's start border, and fallback style borders at the first and last
				// spanned columns are taken off. W and endBorder stay zero on this path.
				if (position.Table.Rows[entry.Cell.Row + Y].HFRow)
				{
					double spacing = position.Table.Rows[entry.Cell.Row + Y].HorizontalSpacing;
					offset += spacing / 2;
					width -= spacing;
					if (IsLeadingEdge(entry.Cell.Column, position.Table.Columns))
					{
						offset += spacing / 2;
						width -= spacing / 2;
                        Border sideBorder = position.Table.Borders[Edges.Start];
						if (sideBorder != null)
						{
							offset += sideBorder.Length;
							width -= sideBorder.Length;
						}
					}
					if (position.Table.FallbackStyles[entry.Cell.Row + Y, entry.Cell.Column] != null)
					{
                        Border fallbackStyleBorder = position.Table.FallbackStyles[entry.Cell.Row + Y, entry.Cell.Column].Border[Edges.Start];
						offset += fallbackStyleBorder.Length;
						width -= fallbackStyleBorder.Length;
					}
					if (position.Table.FallbackStyles[entry.Cell.Row + Y, entry.Cell.Column + entry.Cell.ColumnSpan - 1] != null)
					{
						Border fallbackStyleBorder = position.Table.FallbackStyles[entry.Cell.Row + Y, entry.Cell.Column + entry.Cell.ColumnSpan - 1].Border[Edges.End];
						width -= fallbackStyleBorder.Length;
					}
				}
				else
				{
					// Otherwise only half of each BorderGrid border length is taken from the
					// cell's side; e.g. a 2-unit start border moves the cell 1 unit, and W records
					// that 1 for SetOffsets.
					Border startSideBorder = position.Table.ColumnLayout.BorderGrid[entry.Cell.Row + Y, entry.Cell.Column].Border;
					if (startSideBorder != null)
					{
						offset += startSideBorder.Length / 2;
						width -= startSideBorder.Length / 2;
						W = W + startSideBorder.Length / 2;
					}
					Border endSideBorder = position.Table.ColumnLayout.BorderGrid[entry.Cell.Row + Y, entry.Cell.Column + entry.Cell.ColumnSpan].Border;
					if (endSideBorder != null)
					{
						width -= endSideBorder.Length / 2;
						endBorder += endSideBorder.Length / 2;
					}
				}
				// Available is cloned before editing so the changes land on a separate object.
				// Reference and ContentArea are then copied from the narrowed area, and each cell
				// gets its own unbounded Solver.
				cellContext.Available = cellContext.Available.Clone();
				cellContext.Available[Edges.Start] -= offset;
				cellContext.Available[Edges.End] = width - cellContext.Available[Edges.Start];
				cellContext.Reference = cellContext.Available.Clone();
				cellContext.ContentArea = cellContext.Available.Clone();
				cellContext.Solver = new Solver(double.PositiveInfinity, false);
				ContentPosition rowContent = entry.Position2;
				double before;
				double after;
				// before and after are the begin-side and end-side insets. In Shrinkable mode
				// before comes from the first row's InsetList entry, plus half the row's vertical
				// spacing on HFRow rows. after is nonzero only when the last spanned row is an
				// HFRow; it then adds the first row's Top inset to half of that row's spacing.
				if (position.Table.WidthMode == TableContent.ColumnWidthMode.Shrinkable)
				{
					before = position.Table.ColumnLayout.InsetList[entry.Cell.Row + Y].Left;
					if (position.Table.Rows[entry.Cell.Row + Y].HFRow)
					{
						before += position.Table.Rows[entry.Cell.Row + Y].VerticalSpacing / 2;
					}
					if (position.Table.Rows[entry.Cell.Row + entry.Cell.RowSpan - 1 + Y].HFRow)
					{
						after = position.Table.Rows[entry.Cell.Row + Y + entry.Cell.RowSpan - 1].VerticalSpacing / 2 + position.Table.ColumnLayout.InsetList[entry.Cell.Row + Y].Top;
					}
					else
					{
						after = 0;
					}
				}
				else
				{
					// before and after both read the same fallback style at the cell's first row
					// and column, taking its BeginSide and EndSide border respectively.
					if (position.Table.Rows[entry.Cell.Row + Y].HFRow)
					{
						double rowSpacing = position.Table.Rows[entry.Cell.Row + Y].VerticalSpacing;
						before = rowSpacing / 2;
						TableContent.CellBorder beforeStyle = position.Table.FallbackStyles[entry.Cell.Row + Y, entry.Cell.Column];
						if (beforeStyle != null)
							before += beforeStyle.Border[Edges.BeginSide].Length;
						after = rowSpacing / 2;
						TableContent.CellBorder afterStyle = position.Table.FallbackStyles[entry.Cell.Row + Y, entry.Cell.Column];
						if (afterStyle != null)
							after += afterStyle.Border[Edges.EndSide].Length;
					}
					else
					{
                        // before takes half of the padding border at the cell's row. after takes
                        // half the padding border of the row below the span, or 0 when that grid
                        // entry is null.
                        Border paddingBorder = position.Table.ColumnLayout.PaddingGrid[entry.Cell.Row + Y, entry.Cell.Column].Border;
						before = paddingBorder.Length / 2;
						if (position.Table.ColumnLayout.PaddingGrid[entry.Cell.Row + Y + entry.Cell.RowSpan, entry.Cell.Column] != null)
						{
							after = position.Table.ColumnLayout.PaddingGrid[entry.Cell.Row + Y + entry.Cell.RowSpan, entry.Cell.Column].Border.Length / 2;
						}
						else
						{
							after = 0;
						}
					}
				}
				// The content area is shrunk by before and after only while the box is created,
				// then restored so that Arrange sees the full area.
				cellContext.ContentArea[Edges.EndSide] = cellContext.ContentArea[Edges.EndSide] - after;
				cellContext.ContentArea[Edges.BeginSide] = cellContext.ContentArea[Edges.BeginSide] - before;
				cellBox = rowContent.CreateBox(this, cellContext);
				// The cell's solver is stored on the box under HeaderFooter; the end offset step
				// below reads from this same solver after Arrange.
				cellBox.SetData<Solver>(DataKeys.HeaderFooter, cellContext.Solver);
				cellBox.SetOffsets(W, endBorder, before, after);
				cellContext.ContentArea[Edges.EndSide] = cellContext.ContentArea[Edges.EndSide] + after;
				cellContext.ContentArea[Edges.BeginSide] = cellContext.ContentArea[Edges.BeginSide] + before;
				cellBox.Arrange(cellContext, rowContent, null);
				if (
					ReferenceEquals(cellBox.Edges, cellBox.Parent.Edges)
					&& double.IsNaN(cellBox.Offsets[cellBox.Edges.EndSide])
					)
				{
					// When the cell box shares its parent's edges and has no end offset yet, the
					// end offset becomes the length of the solver's content minus the begin offset.
					cellBox.Offsets[cellBox.Edges.EndSide] =
						cellContext.Solver.RootStage.Content[false, false].GetLength() - cellBox.Offsets[cellBox.Edges.BeginSide];
				}
				double firstCellTopSpace;
				// Only cells with VerticalAlign 0 contribute a begin-side measurement for baseline
				// alignment; a NaN measurement counts as 0.
				if (entry.Cell.VerticalAlign == 0)
				{
					firstCellTopSpace = cellBox.MeasureSide(Edges.BeginSide);
					if (double.IsNaN(firstCellTopSpace))
						firstCellTopSpace = 0;
				}
				else
				{
					firstCellTopSpace = 0;
				}
				cellArray[entry.Cell.Row, entry.Cell.Column] =
					new CellItem<LayoutBox.CellItem>(entry.Cell.Row, entry.Cell.Column, entry.Cell.RowSpan, entry.Cell.ColumnSpan, new LayoutBox.CellItem(cellContext, cellBox));
				// A spanning cell is also stored at its last spanned row, but not at the rows
				// between; the row-height pass finds it there.
				if (entry.Cell.RowSpan > 1)
				{
					cellArray[entry.Cell.Row + entry.Cell.RowSpan - 1,
						entry.Cell.Column] = cellArray[entry.Cell.Row, entry.Cell.Column];
				}
				layout[entry.Cell.Row, entry.Cell.Column] =
					new CellItem<LayoutBox>(entry.Cell.Row, entry.Cell.Column, entry.Cell.RowSpan, entry.Cell.ColumnSpan, cellBox, firstCellTopSpace);
			}
			// For each row, the largest baseline value among cells starting there is found, and
			// each positive value becomes its distance from that maximum. For example, values 3
			// and 5 give a maximum of 5, so they become 2 and 0. Cells with 0 keep 0.
			for (int row = 0; row < cellArray.Rows; row++)
			{
				double maxAscent = 0;
				for (int col = 0; col < cellArray.Columns; col++)
				{
					CellItem<LayoutBox> lsLayoutCell = layout[row, col];
					if (lsLayoutCell != null && row == lsLayoutCell.Row)
					{
						maxAscent = Math.Max(maxAscent, lsLayoutCell.BaselineOffset);
					}
				}
			    for (int col = 0; col < cellArray.Columns; col++)
                {
                    CellItem<LayoutBox> lsLayoutCell = layout[row, col];
                    if (lsLayoutCell != null && row == lsLayoutCell.Row && lsLayoutCell.BaselineOffset > 0)
                    {
                        lsLayoutCell.BaselineOffset = maxAscent - lsLayoutCell.BaselineOffset;
                    }
                }
			}
			// Leading space comes before the rows: for the header, half of the first table row's
			// vertical spacing plus half the BeginSide table border, added only when that row is
			// an HFRow.
			double totalHeight = 0;
			switch (partType)
			{
				case Dalronia.Formatting.Contents.ContentLayout.Header:
					if (position.Table.Rows[0].HFRow)
					{
						totalHeight += position.Table.Rows[0].VerticalSpacing / 2;
						if (position.Table.Borders[Edges.BeginSide] != null)
						{
							totalHeight += position.Table.Borders[Edges.BeginSide].Length / 2;
						}
					}
					break;
				case Dalronia.Formatting.Contents.ContentLayout.Footer:
					// The footer check uses the row at ColumnLayout.ColumnIndex - 1 and the same
					// BeginSide border.
					if (position.Table.Rows[position.Table.ColumnLayout.ColumnIndex - 1].HFRow)
					{
						totalHeight += position.Table.Rows[position.Table.ColumnLayout.ColumnIndex - 1].VerticalSpacing / 2;
						if (position.Table.Borders[Edges.BeginSide] != null)
						{
							totalHeight += position.Table.Borders[Edges.BeginSide].Length / 2;
						}
					}
					break;
			}
			// Rows are processed in order, and a cell counts only in its last spanned row, so the
			// heights of its earlier rows are already in layout and are subtracted. For example, a
			// 50-unit cell over two rows whose first row is 20 asks for 30 in the second. A cell's
			// height also adds the border-box begin extent minus the padding-box one, plus any
			// positive baseline shift.
			for (int row = 0; row < cellArray.Rows; row++)
			{
				double rowHeight = 0;
				for (int col = 0; col < cellArray.Columns; col++)
				{
					CellItem<LayoutBox.CellItem> partCell = cellArray[row, col];
					if (partCell == null || partCell.Row + partCell.RowSpan - 1 != row)
						continue;
					CellItem<LayoutBox> layoutCell = layout[partCell.Row, partCell.Column];
					double shift = layoutCell.BaselineOffset;
					double cellHeight = partCell.Item.Height
						+ layoutCell.Item.Offsets.BorderBox.GetExtent(Edges.BeginSide)
						- layoutCell.Item.Offsets.PaddingBox.GetExtent(Edges.BeginSide);
					if (shift > 0)
						cellHeight += shift;
					for (int spanned = 0; spanned < partCell.RowSpan - 1; spanned++)
					{
						cellHeight -= layout.RowHeight(partCell.Row + spanned);
					}
					rowHeight = Math.Max(cellHeight, rowHeight);
				}
				layout.AddRow(rowHeight);
				totalHeight += rowHeight;
			}
			// Vertical alignment from the table's part cell is copied only to boxes whose end side
			// runs parallel to the EndSide edge.
			for (int row = 0; row < cellArray.Rows; row++)
			{
				for (int col = 0; col < cellArray.Columns; col++)
				{
					CellItem<LayoutBox> layoutCell = layout[row, col];
					if (layoutCell != null && Measure.AreParallel(Edges.EndSide, layoutCell.Item.Edges.EndSide))
					{
						layoutCell.VerticalAlign = position.Table.GetPartCell(row, col, partType).VerticalAlign;
					}
				}
			}
			// height includes the leading space and every row height.
			height = totalHeight;
			return layout;
		}
        /// <summary>
        /// Receives, once per cell after creation, the halved start and end border widths (zero on
        /// HFRow rows) and the before and after insets. This base version does nothing, so only
        /// overrides act on them.
        /// </summary>
        protected virtual void SetOffsets(double startWidth, double endWidth, double beforeWidth, double afterWidth)
		{
		}
	}
}
