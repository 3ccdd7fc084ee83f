/*
 * Works out table column widths for a layout box and splits a table box at a row break.
 * ArrangeTable drives the column work. On its first call it builds the table grid, calls the
 * format-specific OnArrangeContent and computes the border grid. It then rebuilds
 * ColumnLayout.Sizes through ComputeColumnWidths whenever the available width differs from the one
 * stored, and writes the resulting table extent into the End constraint. ComputeColumnWidths
 * measures each cell's minimum and maximum content width through MeasureColumns, using trial
 * arrangements that run at most once per table, and turns them into cumulative column boundaries.
 * ScratchValueA and ScratchValueB carry state between ArrangeTable and MeasureColumns.
 */
namespace Dalronia.Formatting.Layout
{
	using ContentElement = Dalronia.Formatting.Contents.Fo.ContentElement;
    using System;
    using System.Collections.Generic;
    using Dalronia.Formatting;
    using Dalronia.Formatting.Contents;
    using Dalronia.Xml.Attributes;
    using StorageInfo = Dalronia.Formatting.Contents.Positions.Fo.ContentPosition;
    using NodeBase = Dalronia.Formatting.EdgeValues;
    using TableContent = Dalronia.Formatting.Contents.Fo.TableContent;

    internal partial class LayoutBox : FormatNode.AreaBase
    {
        #region Methods

        /// <summary>
        /// Hook for derived box classes to change a content element's height through the ref
        /// argument; the base leaves the height untouched.
        /// </summary>
        protected virtual void AdjustHeight(ContentElement element, ref double height)
        { }

        /// <summary>
        /// Returns the entry at index as stored, whichever side the table starts on; an index
        /// outside the list throws from the list indexer.
        /// </summary>
        private double GetRelativeValue(int index, IList<double> sizes)
        {
            // The sizes run from the table's start side in either direction, so a right-to-left
            // table reads them as they stand.
            if (Edges.StartSide == Edges.Right)
                return sizes[index];
            return sizes[index];
        }

        /// <summary>
        /// Checks whether a column lies on the table's starting side. Columns count from the start
        /// side, so in right-to-left tables too that is the first column.
        /// </summary>
        private bool IsLeadingEdge(int index, int count)
        {
            // The answer depends only on index: true exactly when it is 0, whatever the start
            // side, and count is not read.
            if (Edges.StartSide == Edges.Right && index == 0) return true;
            return index == 0;
        }

        /// <summary>
        /// True exactly when index is count - 1, for either start side; in a one-column table the
        /// same column is both leading and trailing, so MeasureColumns adds both half spacings to
        /// it.
        /// </summary>
        private bool IsTrailingEdge(int index, int count)
        {
            if (Edges.StartSide == Edges.Right && index == count - 1) return true;
            return index == count - 1;
        }

        /// <summary>
        /// Walks the Parent chain starting at the immediate parent, not this box, and returns true
        /// at the first ancestor whose Style.Type is Placeholder; it returns false once the chain
        /// ends at null.
        /// </summary>
        private bool IsNestedInTable()
        {
            for (LayoutBox i = Parent; i != null;
                 i = i.Parent)
            {
                if (i.Style.Type == Dalronia.Formatting.Layout.ContentKind.Placeholder)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Marks break points in the solver as unusable, by giving them an infinite computed
        /// length, wherever breaking there would leave the cell box shorter than its minimum block
        /// size before the break or, with a limit, after it; the first and last points are never
        /// touched, and nothing happens when the item has no box or the minimum is NaN.
        /// </summary>
        protected virtual void HidePointsBeyondLimit(Dalronia.Formatting.Layout.CellItem<LayoutBox> item,
                                     Solver solver, double limit)
        {
            if (item.Item != null)
            {
                // The minimum comes from the box's own constraints along its block axis, so it
                // follows that box's writing direction.
                double minHeight =
                    item.Item.Constraints[item.Item.Edges.Block].min;
                // Room left under the limit once the item's offset and the whole span from the
                // first to the last point are taken away; with a NaN limit this is NaN, and the
                // second check below is skipped.
                double rest = limit - item.Offset -
                               solver.MeasureBetween(0, solver.Points.Count - 1);
                if (!Double.IsNaN(minHeight))
                    for (int i = 1; i < solver.Points.Count - 1; i++)
                    {
                        // Head check: with Offset 10, a minimum of 50 and 30 measured up to point
                        // i, 40 < 50, so point i is hidden.
                        if (solver.MeasureBetween(0, i) + item.Offset <
                            minHeight)
                            solver.Points[i].Extent.ComputedLength =
                                Single.PositiveInfinity;

                        if (!Double.IsNaN(limit))
                        {
                            // Tail check: with limit 200, Offset 10 and a full span of 150, rest
                            // is 40; if only 5 is measured from i to the end, 45 < 50 hides point
                            // i.
                            if (
                                solver.MeasureBetween(i,
                                            solver.Points.Count -
                                            1) + rest < minHeight)
                                solver.Points[i].Extent.ComputedLength =
                                    Single.PositiveInfinity;
                        }
                    }
            }

        }
        
        /// <summary>
        /// ArrangeTable calls this once, on the first arrangement of a table, with a clone of the
        /// current flow node, so every box class that lays out tables has to override it.
        /// </summary>
        protected virtual void OnArrangeContent(NodeBase element)
        {
            throw new InvalidOperationException(
                "Override this method in format specific area class.");
        }

        /// <summary>
        /// The layout state of an image or other sized content; each format's box class builds
        /// it from its own source node and caches it (DataKeys.LayoutState).
        /// </summary>
        protected virtual LayoutState CreateLayoutState(IMutableSideValues<Interval> segments)
        {
            // The base implementation ignores the segments argument and fails with an
            // InvalidOperationException.
            throw new InvalidOperationException(
                "Override this method in format specific area class.");
        }

        /// <summary>
        /// Stores the flag in the box's own data table under DataKeys.Flagged, not in this box.
        /// </summary>
        protected void MarkFlagged(LayoutBox box)
        {
            box.SetData(DataKeys.Flagged, true);
        }

        /// <summary>
        /// Falls back to false when the box has no value under DataKeys.Flagged.
        /// </summary>
        protected bool IsFlagged(LayoutBox box)
        {
            return box.GetData<bool> (DataKeys.Flagged, false);
        }

        /// <summary>
        /// Splits a table box at the row break described by the request's SplitPlan and returns a
        /// clone that holds the rows from the break onward. This box keeps the earlier rows: cells
        /// crossing the break get a shorter RowSpan, mirrored into the TableContent cells, and the
        /// later rows are removed. A floating plan starts the copy one row past RowCount. Otherwise
        /// the copy starts at RowCount, is marked as a continuation, and the break row is split so
        /// that it appears in both halves.
        /// </summary>
        protected internal virtual LayoutBox SplitAt2(SplitRequest request)
        {
            // Precondition: only a box whose style kind is Placeholder can be split here; any
            // other kind throws before anything changes.
            if (Style.Kind != Dalronia.Formatting.Layout.ContentKind.Placeholder)
                throw new InvalidOperationException();
            LayoutBox copy = Clone();
            copy.IsDeferred = false;
            IsReversed = false;
            // Both casts throw an InvalidCastException if the request owner is not a SplitPlan or
            // the children are not a TableLayoutState.
            SplitPlan plan = (SplitPlan) request.Before.Owner;
            TableLayoutState grid = (TableLayoutState) children;
            // One slot per stream; a slot stays null when its stream is null and not skipped, and
            // later loops leave that column out of the copy.
            LayoutBox[] boxes = new LayoutBox[plan.Streams.Length];

            for (int i = 0; i < plan.Streams.Length; i++)
            {
                // For a skipped column the box is the owner of the stream's root stage; for any
                // other column the stream resolves the lane for that column's cell box.
                if (plan.Skipped[i])
                {
                    boxes[i] = (LayoutBox) plan.Streams[i].RootStage.Owner;
                }
                else if (plan.Streams[i] != null)
                {
                    boxes[i] = plan.Streams[i].ResolveLane(plan.CellBoxes[i]);
                }
            }

            // Despite its name, col holds a row index: the first row of the copy's grid.
            int col;

            if (plan.IsFloating)
            {
                // Example: with RowCount 3 the copy's grid starts at row 4.
                col = plan.RowCount + 1;
                TableLayoutState newGrid = new TableLayoutState(grid, col);

                copy.children = newGrid;

                // Drops the rows that moved into the copy. RowOffset (the row count) goes down with
                // each removal, so the loop bound is FirstRow plus the count captured at the start
                // (the twin CellLayout.BorderGrid SplitRows loops to FirstRow + the captured RowCount).
                for (int removed = Cells.RowOffset, i = col; i < Cells.FirstRow + removed; i++)
                {
                    Cells.RemoveRow(i);
                    Cells.RowOffset--;
                }

                for (int j = 0; j < plan.CellBoxes.Length; j++)
                {
                    if (boxes[j] != null)
                    {
                        // offset is the number of rows the cell keeps before the break. Example:
                        // Row 2, RowSpan 5, break row 4 gives offset 2, so the copy's item spans 3
                        // and the original keeps 2.
                        Dalronia.Formatting.Layout.CellItem<LayoutBox> item = Cells[plan.Indices[j], j];
                        int offset = col - item.Row;
                        newGrid[col, j] = new Dalronia.Formatting.Layout.CellItem<LayoutBox>(col, j, item.RowSpan - offset, item.ColumnSpan, boxes[j]);
                        item.RowSpan = offset;
                        // The span is written back to the TableContent cell at the item's start
                        // row, so the content model that GetCell reads agrees with the layout
                        // grid.
                        TableContent.TableCell tableCell =
                            ((TableContent) Content2.Children3)[item.Row,
                                                  j];
                        tableCell.RowSpan = item.RowSpan;
                    }
                    // Skipped flags are copied for every column, including those whose box slot is
                    // null.
                    newGrid.Skipped[j] = plan.Skipped[j];
                }
            }
            else
            {
                col = plan.RowCount;
                TableLayoutState newGrid = new TableLayoutState(grid, col) {IsContinuation = true};
                copy.children = newGrid;

                for (int i = 0; i < plan.CellBoxes.Length; i++)
                {
                    if (boxes[i] != null)
                    {
                        // Same lookup as the floating case, on the non-floating path.
                        Dalronia.Formatting.Layout.CellItem<LayoutBox> item = Cells[plan.Indices[i], i];
                        int offset = col - item.Row;
                        newGrid[col, i] = new Dalronia.Formatting.Layout.CellItem<LayoutBox>(col, i, item.RowSpan - offset, item.ColumnSpan, boxes[i]);
                        // The break row is split rather than moved, so it belongs to both halves.
                        // Example: Row 2, RowSpan 5, break row 4 gives the copy 3 rows and leaves
                        // the original 2 + 1 = 3.
                        item.RowSpan = offset + 1;
                        TableContent.TableCell tableCell =
                            ((TableContent) Content2.Children3)[item.Row,
                                                  i];
                        tableCell.RowSpan = item.RowSpan;
                    }
                    newGrid.Skipped[i] = plan.Skipped[i];
                }

                // The break row is split before trimming, and removal then starts at col + 1, so
                // the split row itself stays in this box.
                Cells.SplitRow(plan.RowCount, plan.Width);
                // The row offset is captured before the loop because each removal decrements
                // RowOffset, and the loop bound must not shrink along with it.
                int removed = Cells.RowOffset;

                for (int i = col + 1; i < Cells.FirstRow + removed; i++)
                {
                    Cells.RemoveRow(i);
                    Cells.RowOffset--;
                }
            }

            return copy;
        }

        /// <summary>
        /// Gives every cell a MaxContentWidth and, unless maxOnly is set, a MinContentWidth, each
        /// from a trial arrangement on an unbounded solver, and then adds spacing, borders and
        /// padding. Measured is set before any cell is measured, so only the first call for a table
        /// does work. If that call passed maxOnly, later calls leave MinContentWidth as it was.
        /// </summary>
        protected void MeasureColumns(TableContent table, bool maxOnly, ref double width)
        {
            if (table.Measured) return;
            table.Measured = true;

            // Header, body and footer rows are measured as one sequence of row indices.
            int rowCount = table.HeaderRows + table.BodyRows + table.FooterRows;

            for (int i = 0; i < rowCount; i++)
            {
                for (int j = 0; j < table.Columns; j++)
                {
                    int infoIndex;
                    // GetCell returns the cell covering the slot; only the slot where the cell
                    // starts (its row plus infoIndex, and its own column) passes the test, so a
                    // cell spanning columns 2 and 3 is measured at column 2 and skipped at column
                    // 3.
                    TableContent.TableCell cell = table.GetCell(i, j, out infoIndex);
                    if ((cell != null) &&
                        (cell.Row + infoIndex == i) &&
                        (cell.Column == j))
                    {
                        StorageInfo position =
                            cell.Element.GetPosition(null, null);
                        // The solver has an infinite extent, and MaxWidth mode is used, so the
                        // trial arrangement never wraps for lack of room.
                        ContextState state = new ContextState
                        {
                            document = new Solver(double.PositiveInfinity, false),
                            mode = FormatOption.MaxWidth
                        };

                        // The previous node has an unbounded end, and the current node is chained
                        // to it starting at 0; the widths are read from these two nodes
                        // afterwards.
                        state.Reference =
                            state.previousElement =
                            new FlowNode(null, Edges.Start, null, 0, null,
                                      Double.PositiveInfinity);
                        state.currentElement =
                            new FlowNode((FlowNode) state.previousElement,
                                      Edges.Start,
                                      (FlowNode) state.previousElement, 0, (FlowNode) state.previousElement, 0);

                        LayoutBox box =
                            cell.Element.Context.LayoutBox(cell.Element,
                                                    this,
                                                    state, position,
                                                    Dalronia.Formatting.Layout.ContentKind.Container);
                        double maxpos = box.Offsets.MarginBox.
                                        GetValue(Side.Right);
                        ArrangeResult status;
                        // Arrange is repeated until the result carries the Stop bit; nothing else
                        // ends this loop.
                        do
                        {
                            status = box.Arrange(state, position, null);
                        } while ((status & ArrangeResult.Stop) == 0);

                        // A current node with an end value of 0 means nothing was placed, so the
                        // width is 0; otherwise the width is the end reached by the previous node.
                        if (state.currentElement.GetValue(Edges.End) == 0)
                            cell.MaxContentWidth = 0;
                        else
                            cell.MaxContentWidth = state.previousElement.GetValue(Edges.End);

                        if (!maxOnly)
                        {
                            position = cell.Element.GetPosition(null, null);
                            // Second pass in Flags mode on a fresh state and a fresh position, to
                            // find the smallest width the content allows.
                            state = new ContextState
                            {
                                document = new Solver(double.PositiveInfinity, false),
                                mode = FormatOption.Flags
                            };
                            box = cell.Element.Context.
                                       LayoutBox(cell.Element,
                                             this, state, position,
                                             Dalronia.Formatting.Layout.ContentKind.Container);
                            state.Reference =
                                state.previousElement =
                                new FlowNode(null, Edges.Start, null, 0, null,
                                          Double.PositiveInfinity);
                            state.currentElement =
                                new FlowNode((FlowNode) state.previousElement,
                                          Edges.Start,
                                          (FlowNode) state.previousElement, 0, (FlowNode) state.previousElement, 0);
                            maxpos =
                                box.Offsets.MarginBox.GetValue(
                                    Side.Right);
                            do
                            {
                                status = box.Arrange(state, position, null);
                            } while ((status & ArrangeResult.Stop) == 0);

                            // ScratchValueA accumulates the offset plus the right margin of every
                            // cell measured in this pass. Once it exceeds a positive width, width
                            // is lowered. Example: with width 300 and ScratchValueA at 320, a
                            // ScratchValueB of 350 gives 320, and a ScratchValueB of 200 with
                            // maxpos 10 gives 210. A width of 0 or less is never changed.
                            ScratchValueA += state.offset + maxpos;
                            if (ScratchValueA > width && width > 0)
                            {
                                if (ScratchValueB > ScratchValueA) width = ScratchValueA;
                                else width = ScratchValueB + maxpos;
                            }

                            if (state.currentElement.GetValue(Edges.End) == 0)
                                cell.MinContentWidth = 0;
                            else
                                cell.MinContentWidth = state.previousElement.GetValue(
                                    Edges.End);
                        }

                        double startBorder = 0, endBorder = 0, endPadding = 0,
                               combined, spacing;

                        // With separate borders each cell takes the full border spacing. The first
                        // and last columns also take half the spacing again and, in Separate mode,
                        // half the table's outer border.
                        if (table.Rows[i].SeparateBorders)
                        {
                            spacing = table.Rows[i].BorderSpacing;
                            // Example: spacing 4 with outer borders of 2 in Separate mode gives a
                            // single-column cell 4 + 2 + 1 + 2 + 1 = 10.
                            if (IsLeadingEdge(j, table.Columns))
                            {
                                spacing += table.Rows[i].BorderSpacing / 2;
                                if (table.BorderMode == TableBorderMode.Separate)
                                    spacing += table.Borders[Edges.Start].
                                                 Length / 2;
                            }
                            if (IsTrailingEdge(j, table.Columns))
                            {
                                spacing += table.Rows[i].BorderSpacing / 2;
                                if (table.BorderMode == TableBorderMode.Separate)
                                    spacing += table.Borders[Edges.End]
                                                 .Length / 2;
                            }
                            if (!maxOnly)
                                cell.MinContentWidth += spacing;
                            cell.MaxContentWidth += spacing;

                            // The cell's own border lengths are taken at full width, looked up at
                            // its start row and this column.
                            TableContent.CellBorder border =
                                table.CellBorders[cell.Row + infoIndex,
                                            j];
                            startBorder = border.Border[Edges.Start].Length;
                            endBorder = border.Border[Edges.End].Length;
                        }
                        else
                        {
                            // With collapsed borders the grid lines at column j and at j +
                            // ColumnSpan bound the cell, and half of each line is charged to it.
                            BorderCell startCell =
                                table.ColumnLayout.BorderGrid[i,
                                                  j];
                            BorderCell endCell =
                                table.ColumnLayout.BorderGrid[i,
                                                  j + cell.ColumnSpan];
                            startBorder = startCell.Border.Length/2;
                            endBorder = endCell.Border.Length/2;
                        }

                        combined = 0;

                        Padding startPad =
                            box.Offsets.GetPadding(Edges.Start);
                        Padding endPad =
                            box.Offsets.GetPadding(Edges.End);

                        double startPadding = 0;
                        endPadding = 0;

                        LengthMargin startMargin =
                            (LengthMargin)
                                box.Offsets.
                                    Margins[Edges.Start];
                        LengthMargin endMargin =
                            (LengthMargin)
                                box.Offsets.
                                    Margins[Edges.End];

                        // Padding is counted only in Shrinkable column mode and only on sides
                        // whose margin is not star; otherwise it stays 0.
                        if (!startMargin.IsStar &&
                            table.ColumnMode == TableContent.ColumnWidthMode.Shrinkable)
                            startPadding = startPad.Length;
                        if (!endMargin.IsStar &&
                            table.ColumnMode == TableContent.ColumnWidthMode.Shrinkable)
                            endPadding = endPad.Length;

                        // Border and padding on a side overlap, so the larger of the two counts.
                        // Example: border 2 and padding 5 at the start, border 3 and padding 1 at
                        // the end give 5 + 3 = 8.
                        combined = Math.Max(startBorder, startPadding) +
                                Math.Max(endBorder, endPadding);

                        // The minimum width trades the counted padding for the combined amount.
                        // Example: 100 - (5 + 1) + 8 = 102. The maximum width only gains the full
                        // start and end borders.
                        if (!maxOnly)
                            cell.MinContentWidth += -(startPadding + endPadding) + combined;
                        cell.MaxContentWidth += startBorder + endBorder;
                    }
                }
            }
        }

        /// <summary>
        /// Lays out a table's columns for the current flow state and sets the End constraint to the
        /// table's extent. The grid is built only while ColumnLayout is null. The column boundaries
        /// are rebuilt only when none exist or when the available width has changed since they were
        /// built.
        /// </summary>
        private void ArrangeTable(IMutableSideValues<Interval> constraints, ContextState state)
        {
            TableContent table =
                ((TableContent) Content2.Children3);

            if (table.ColumnLayout == null)
            {
                // ColumnIndex is set to the total row count; ComputeColumnWidths scans rows up to
                // it.
                table.ColumnLayout = new ColumnLayoutState {ColumnIndex = table.HeaderRows + table.BodyRows + table.FooterRows};
                table.BuildGrid();

                OnArrangeContent(state.currentElement.Clone());

                ComputeBorderGrid();
            }

            if (table.HasFixedColumns)
            {
                ComputeBorderGrid();
                // The End constraint takes whatever Spacing is stored at this point; the same
                // constraint is written again at the end of the method.
                constraints[Edges.End].Value =
                    table.ColumnLayout.Spacing;

                // Fixed widths give cumulative boundaries directly. Example: widths 50 and 30 give
                // Sizes [0, 50, 80].
                double x = 0;
                table.ColumnLayout.Sizes =
                    new List<double>(table.Columns + 1) { 0 };

                for (int i = 0; i < table.Columns; i++)
                {
                    x += table.ColumnWidths[i];
                    table.ColumnLayout.Sizes.Add(x);
                }
            }

            // Stored for MeasureColumns, which compares its running ScratchValueA against it when
            // lowering width.
            ScratchValueB = state.previousElement.GetValue(Side.Left);
            double available =
                state.currentElement.GetValue(Edges.End);
            // The original width attribute is saved here and restored after the computation, so a
            // percentage is resolved only while the columns are worked out.
            LengthAttribute tableWidth =
                table.TableWidth;
            if ((table.TableWidth != null) &&
                (!Double.IsNaN(table.TableWidth.GetUnitLength(
                    AttributeKind.Percent))))
            {
                // In mode None a percentage becomes an absolute Scale number taken from the
                // available width, so 50% of 400 becomes 200; in any other mode the table width is
                // dropped to null.
                table.TableWidth =
                    state.mode == FormatOption.None
                                        ? new NumberAttribute(table.TableWidth.
                                                        GetLength(
                                                            AttributeKind.
                                                                Scale,
                                                            null,
                                                            available),
                                                    AttributeKind.Scale)
                                        : null;
            }

            // MaxHeight holds the available width that the current Sizes were built for; a
            // different available width forces a rebuild.
            if ((table.ColumnLayout.Sizes == null) ||
                (table.ColumnLayout.MaxHeight != available))
            {
                table.ColumnLayout.Sizes = new List<double>(table.Columns + 1);
                table.ColumnLayout.MaxHeight = available;

                ComputeColumnWidths(available, table, state.mode);
                // Extra room added past the last column boundary, from border spacing and outer
                // borders. Example: Separate mode with separate borders, spacing 4 and TotalHeight
                // 2 gives 2 + 2 = 4, so a last boundary of 300 becomes a Spacing of 304.
                double extra = 0;
                if (table.BorderMode == TableBorderMode.Separate)
                {
                    if (table.Rows[0].SeparateBorders)
                        extra = table.Rows[0].BorderSpacing/2 +
                                table.ColumnLayout.TotalHeight;
                    else
                        extra = table.ColumnLayout.TotalHeight/2;
                }
                else
                {
                    if (table.Rows[0].SeparateBorders)
                        extra = table.Rows[0].BorderSpacing/2 +
                                table.ColumnLayout.TotalHeight/2;
                }
                table.ColumnLayout.Spacing =
                    table.ColumnLayout.Sizes[table.ColumnLayout.Sizes.Count - 1] + extra;
            }
            table.TableWidth = tableWidth;
            // Written on every call, whether or not the boundaries were rebuilt.
            constraints[Edges.End].Value =
                table.ColumnLayout.Spacing;
        }

        /// <summary>
        /// Appends table.Columns + 1 boundaries to ColumnLayout.Sizes, so the list must arrive
        /// empty. Fixed columns take ColumnWidths directly. Otherwise the method resolves the table
        /// width and removes border room from it. It then derives declared widths per column and
        /// measures the cells, which gives minimum widths per column. One of three paths then picks
        /// the final widths: the minimums as they stand, DistributeWidth, or the declared widths
        /// with the leftover shared out.
        /// </summary>
        protected virtual void ComputeColumnWidths(double width, TableContent table,
                                    FormatOption mode)
        {
            double x;

            if (table.HasFixedColumns)
            {
                x = 0;
                // Only maximum content widths are measured for fixed columns.
                MeasureColumns(table, true, ref width);
                table.ColumnLayout.Sizes.Add(0);

                for (int i = 0; i < table.Columns; i++)
                {
                    x += (double)table.ColumnWidths[i];
                    table.ColumnLayout.Sizes.Add((double)x);
                }
            }
            else
            {
                if (table.LayoutMode != TableLayoutMode.Default &&
                    table.LayoutMode != TableLayoutMode.Fixed)
                    throw new InvalidOperationException("Invalid TableLayout property.");

                double[] values = new double[table.Columns];

                double fixedWidth = Double.NaN;
                if (table.TableWidth != null)
                {
                    // The declared width is resolved against the available width and never exceeds
                    // it. Example: 600 declared against 500 available gives 500.
                    fixedWidth = table.TableWidth.GetLength(AttributeKind.Scale, null,
                                                            width);
                    if (fixedWidth > width)
                        fixedWidth = width;
                }

                // With no usable table width, MaxWidth mode works against an unbounded width and
                // other modes against the available width.
                bool noWidth = Double.IsNaN(fixedWidth) || fixedWidth == 0;
                bool autoLayout = (noWidth ||
                              table.LayoutMode == TableLayoutMode.Auto);
                if (Double.IsNaN(fixedWidth) || fixedWidth == 0)
                    fixedWidth = (mode == FormatOption.MaxWidth)
                                     ? Double.PositiveInfinity
                                     : width;

                // Room taken by border spacing and outer borders; it is removed only from a finite
                // table width.
                double fixedOffset = 0;
                if (table.Rows[0].SeparateBorders)
                {
                    fixedOffset += table.Rows[0].BorderSpacing;
                    if (table.BorderMode == TableBorderMode.Separate)
                    {
                        fixedOffset += table.ColumnLayout.TotalWidth;
                        fixedOffset += table.ColumnLayout.TotalHeight;
                    }
                    else
                    {
                        fixedOffset += (double)table.ColumnLayout.TotalWidth/2;
                        fixedOffset += (double)table.ColumnLayout.TotalHeight/2;
                    }
                }
                else if (table.BorderMode == TableBorderMode.Separate)
                {
                    fixedOffset += (double)table.ColumnLayout.TotalWidth/2;
                    fixedOffset += (double)table.ColumnLayout.TotalHeight/2;
                }

                if (!Double.IsNaN(fixedWidth) && !Double.IsInfinity(fixedWidth))
                    fixedWidth -= fixedOffset;

                double[] definedValues = new double[table.Columns];

                // Here a column keeps a declared width only when its spec spans one column and
                // gives an absolute length. Percent or missing lengths become -1. A spanning spec
                // copies its value into the following columns and advances i past them.
                if (autoLayout || table.ColumnMode == TableContent.ColumnWidthMode.Shrinkable)
                {
                    for (int i = 0; i < table.Columns; i++)
                    {
                        TableContent.CellSlot ai = table.ColumnSpecs[i];

                        double len;
                        double percent;
                        if (ai != null)
                        {
                            if (ai.Span == 1 &&
                                TryGetLength(ai.Width, out len,
                                                    out percent))
                            {
                                if (!Double.IsNaN(percent)) len = -1;
                                else if (Double.IsNaN(len))
                                    len = -1;
                            }
                            else
                                len = -1;

                            definedValues[i] = len;
                            for (int k = 1; k < ai.Span; k++)
                            {
                                i++;
                                definedValues[i] = len;
                            }
                        }
                        else
                            definedValues[i] = -1;
                    }
                }
                else
                {
                    // First pass: add up star weights, and take fixed lengths and percentages away
                    // from the table width, stopping at 0. Second pass: each column gets its fixed
                    // part, plus its percentage share, plus its star share, divided by the span.
                    // Example: at 500 with specs 100, 20%, 1* and 3*, 300 remains and the widths
                    // are 100, 100, 75 and 225.
                    double sum = 0;
                    double maxwidth = fixedWidth;
                    double fixedLen, percent, star;

                    for (int k = 0; k < table.Columns; k++)
                    {
                        if (table.ColumnSpecs[k] != null)
                        {
                            if (TryGetLength(table.ColumnSpecs[k].Width,
                                                         out fixedLen,
                                                         out percent,
                                                         out star))
                            {
                                if (!Double.IsNaN(star)) sum += star;
                                if (!Double.IsNaN(fixedLen)) maxwidth -= fixedLen;
                                if (!Double.IsNaN(percent)) maxwidth -= percent*fixedWidth;
                            }
                        }
                    }

                    if (maxwidth < 0)
                        maxwidth = 0;

                    for (int i = 0; i < table.Columns; i++)
                    {
                        TableContent.CellSlot ai = table.ColumnSpecs[i];

                        double len;
                        if (ai != null)
                        {
                            if (TryGetLength(ai.Width, out len,
                                                         out percent,
                                                         out star))
                            {
                                if (Double.IsNaN(len)) len = 0;
                                if (!Double.IsNaN(percent))
                                    len += percent*fixedWidth;
                                if (!Double.IsNaN(star))
                                    len += star/sum*maxwidth;

                                len = len/ai.Span;
                            }
                            else
                                len = -1;

                            definedValues[i] = len;
                            for (int k = 1; k < ai.Span; k++)
                            {
                                i++;
                                definedValues[i] = len;
                            }
                        }
                        else
                            definedValues[i] = -1;
                    }
                }

                // Measures both minimum and maximum widths; this is skipped when the table was
                // already measured.
                MeasureColumns(table, false, ref width);
                List<TableContent.TableCell> cells =
                    new List<TableContent.TableCell>();

                double[] minWidths = new double[table.Columns];

                bool hasPercent = false, allDefined = true;

                // Each cell is charged to its last column, after taking away the minimum widths
                // already found for its earlier columns. Example: a cell across columns 0 and 1
                // with width 150 and minWidths[0] of 60 needs at least 90 in column 1. Every cell
                // starting in a row is collected once.
                for (int col = 0; col < table.Columns; col++)
                {
                    bool undefined = false;
                    for (int row = 0; row < table.ColumnLayout.ColumnIndex; row++)
                    {
                        int infoIndex;
                        TableContent.TableCell cell = table.GetCell
                                         (row, col, out infoIndex);
                        if ((cell != null) &&
                            (cell.Row + infoIndex == row) &&
                            (cell.Column + cell.ColumnSpan - 1 == col))
                        {
                            cells.Add(cell);

                            double widthresult = 0;
                            double percentresult = 0;

                            // A cell with no width, or with a star width, marks its column
                            // undefined.
                            if (!TryGetLength(cell.Width, out widthresult,
                                                      out percentresult))
                            {
                                undefined = true;
                                continue;
                            }

                            // Percent widths set hasPercent even when there is no table width to
                            // resolve them against, in which case the cell adds nothing.
                            if (!Double.IsNaN(percentresult))
                            {
                                hasPercent = true;
                                if (noWidth) continue;
                                if (Double.IsNaN(widthresult))
                                    widthresult = 0;
                                widthresult += percentresult*fixedWidth;
                            }

                            for (int i = cell.Column; i < cell.Column + cell.ColumnSpan - 1; i++)
                            {
                                widthresult -= minWidths[i];
                            }

                            minWidths[col] = Math.Max(minWidths[col],
                                                        widthresult);
                        }
                    }
                    if (undefined)
                        allDefined = false;
                }

                double total = 0;
                foreach (double value in minWidths)
                {
                    total += value;
                }

                // A zero, negative or NaN total means the minimum widths cannot size the table.
                if (total <= 0 || Double.IsNaN(total))
                    allDefined = false;

                // In Default column mode, or when any column is undefined, every minimum becomes
                // NaN so that no column counts as sized by its cells.
                if (table.ColumnMode == TableContent.ColumnWidthMode.Default ||
                    !allDefined)
                {
                    for (int i = 0; i < minWidths.Length; i++)
                    {
                        minWidths[i] = Double.NaN;
                    }
                }

                // The collected cells are sorted with defaultPadding in Default column mode, with
                // defaultSpacing in Default layout mode, and otherwise stay in collection order.
                if (table.ColumnMode == TableContent.ColumnWidthMode.Default)
                {
                    cells.Sort(defaultPadding);
                }
                else if (table.LayoutMode == TableLayoutMode.Default)
                {
                    cells.Sort(defaultSpacing);
                }

                double[] absolute = new double[table.Columns];
                double[] relative = new double[table.Columns];
                // CollectCellWidths fills absolute and relative per column from the cells and
                // minimums; relative is summed below when the table width is not finite.
                CollectCellWidths(cells, minWidths, absolute,
                                               relative);
                if (table.LayoutMode == TableLayoutMode.Fixed)
                {
                    if (allDefined)
                    {
                        // Without a table width, the minimum total becomes the width whenever it,
                        // or the available width, exceeds the absolute sum. Example: a total of
                        // 300 against an absolute sum of 250 sets width to 300.
                        if (noWidth)
                        {
                            double tmplen = 0;
                            for (int j = 0; j < absolute.Length; j++)
                            {
                                tmplen += absolute[j];
                            }
                            if (total > tmplen || width > tmplen)
                            {
                                width = total;
                                fixedWidth = total - fixedOffset;
                                noWidth = false;
                            }
                        }
                        else
                        {
                            // With a table width, each minimum grows in proportion to fill it.
                            // Example: 400 with minimums 100 and 200 gives about 133.3 and 266.7.
                            double tmplen = fixedWidth - total;
                            for (int k = 0; k < minWidths.Length; k++)
                            {
                                minWidths[k] += tmplen*minWidths[k]/total;
                            }
                        }
                    }
                }

                // A table width that is still NaN or unbounded is replaced by the summed relative
                // widths less the border room.
                if ((Double.IsNaN(fixedWidth) ||
                     Double.IsInfinity(fixedWidth)))
                {
                    fixedWidth = 0;
                    foreach (double value in relative)
                    {
                        fixedWidth += value;
                    }
                    fixedWidth -= fixedOffset;
                }

                // Fixed, shrinkable layouts whose columns are all defined and have no percentages
                // use the minimums directly; auto or shrinkable layouts go to DistributeWidth; any
                // other layout follows the declared widths.
                if (table.ColumnMode == TableContent.ColumnWidthMode.Shrinkable &&
                    allDefined != false &&
                    table.LayoutMode == TableLayoutMode.Fixed &&
                    !hasPercent)
                {
                    for (int i = 0; i < minWidths.Length; i++)
                    {
                        values[i] = minWidths[i];
                    }
                }
                else if (autoLayout ||
                         table.ColumnMode == TableContent.ColumnWidthMode.Shrinkable)
                {
                    DistributeWidth(table, cells, values,
                                                    width, definedValues,
                                                    fixedWidth,
                                                    noWidth, absolute,
                                                    relative, mode);
                }
                else
                {
                    // -1 marks a column without a width yet. Declared widths are copied in, and
                    // other columns try the width of the cell at row 0, split over its span. Each
                    // sized column lowers the remaining width and is counted.
                    for (int i = 0; i < table.Columns; i++)
                    {
                        values[i] = -1;
                    }

                    for (int i = 0; i < definedValues.Length; i++)
                    {
                        if (definedValues[i] > -1)
                            values[i] = definedValues[i];
                    }

                    int counted = 0;

                    for (int i = 0; i < table.Columns; i++)
                    {
                        if (values[i] == -1)
                        {
                            int infoIndex;

                            TableContent.TableCell cell = table.GetCell
                                             (0, i, out infoIndex);
                            if (cell != null && cell.Width != null)
                            {
                                double defvalue = Double.NaN;
                                if (cell.Width != null)
                                    defvalue = cell.Width.GetLength(
                                        AttributeKind.Scale, null, width);

                                if (!Double.IsNaN(defvalue))
                                {
                                    for (int j = 0;
                                         j < cell.ColumnSpan; j++)
                                    {
                                        values[i + j] = defvalue /
                                                                cell.ColumnSpan;
                                    }

                                    fixedWidth -= values[i];
                                    counted++;
                                }
                            }
                        }
                        else
                        {
                            fixedWidth -= values[i];
                            counted++;
                        }
                    }

                    // Leftover width goes equally to all columns when every column is sized, and
                    // otherwise only to the -1 columns. Example: 500 less 100 and 150 leaves 250
                    // for the third column. With no leftover, -1 columns stay -1.
                    if (fixedWidth > 0)
                    {
                        if (table.Columns == counted)
                        {
                            for (int i = 0; i < table.Columns; i++)
                            {
                                values[i] += fixedWidth /
                                                     table.Columns;
                            }
                        }
                        else
                        {
                            for (int i = 0; i < table.Columns; i++)
                            {
                                if (values[i] == -1)
                                    values[i] = fixedWidth /
                                                        (table.Columns - counted);
                            }
                        }
                    }
                }

                // The table width variable is reused as the position of the first column's left
                // edge, half a spacing plus outer border room depending on the border modes.
                if (table.BorderMode == TableBorderMode.Separate)
                {
                    if (table.Rows[0].SeparateBorders)
                    {
                        fixedWidth = table.ColumnLayout.TotalWidth +
                                     table.Rows[0].BorderSpacing/2;
                    }
                    else
                    {
                        fixedWidth = (double)table.ColumnLayout.TotalWidth/2;
                    }
                }
                else
                {
                    if (table.Rows[0].SeparateBorders)
                    {
                        fixedWidth = table.Rows[0].BorderSpacing/2;
                    }
                    else
                    {
                        fixedWidth = 0;
                    }
                }

                // The first boundary is always 0, while the later ones start from the offset
                // above. Example: an offset of 3 and widths 100 and 50 give [0, 103, 153]. A width
                // still at -1 counts as 0.
                table.ColumnLayout.Sizes.Add(0);

                for (int i = 0; i < table.Columns; i++)
                {
                    if (values[i] == -1)
                        values[i] = 0;
                    fixedWidth += values[i];
                    table.ColumnLayout.Sizes.Add((double)fixedWidth);
                }
            }
        }

        #endregion

        /// <summary>
        /// Reads the absolute, percent and proportional parts of a length; the percent is returned
        /// as a fraction, so 25% gives 0.25. It succeeds when any part is present; null gives NaN
        /// in all three parts and false.
        /// </summary>
        private static bool TryGetLength(LengthAttribute value,
                                          out double length, out double percent,
                                          out double proportion)
        {
            if (value == null)
            {
                length = percent = proportion = Double.NaN;
                return false;
            }

            length = value.GetUnitLength(AttributeKind.Scale);
            percent = value.GetUnitLength(AttributeKind.Percent)/100;
            proportion = value.GetUnitLength(AttributeKind.Proportional);

            return !Double.IsNaN(length) || !Double.IsNaN(percent) ||
                   !Double.IsNaN(proportion);
        }

        /// <summary>
        /// Succeeds only when there is an absolute or percent part and no proportional part; a star
        /// width fails, even though the length and percent out values are still set.
        /// </summary>
        private static bool TryGetLength(LengthAttribute value,
                                          out double length, out double percent)
        {
            double proportion;

            if (TryGetLength(value, out length, out percent, out proportion))
            {
                if (Double.IsNaN(proportion))
                    return true;
            }
            return false;
        }

    }
}
