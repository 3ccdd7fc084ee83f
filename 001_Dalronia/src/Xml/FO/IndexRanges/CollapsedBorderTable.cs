/*
 * Collapses the borders of a table so that each shared edge between neighbouring cells is drawn
 * once, and paints the table's row-group and row backgrounds around those edges.
 * CollapsedBorderResolver walks the grid rows and fills a BorderGrid with one winning border for
 * every vertical and horizontal cell boundary. Horizontal edge specs are queued in the
 * BorderGrid's pending list and then sized from the widest border on their boundary. The widths
 * that come out of this end up in the table frame and in RowHeights, which AppendBackground reads
 * to move row background edges onto the middle of each border. Splitting a table across breaks
 * goes through OnSplit and OnSplitRows, which rebuild the top and bottom boundaries for the part
 * that continues.
 */
using AreaKindType = Dalronia.Xml.PropertyName;
using FormatState = Dalronia.Xml.FO.Flow.Iterators.LayoutState;
using Area = Dalronia.Xml.FO.Flow.Iterators.AlignmentContext;
using System;
using System.Collections;

using Dalronia.Core;
using Dalronia.Xml.FO.Formatting;
using Dalronia.Xml.FO.Borders;
using Dalronia.Xml.FO.Formatting.Elements;
using Dalronia.Xml.FO.Core.Formatting.Backgrounds;
using Dalronia.Xml.FO.Core.PageMasters;
using InsetBorder = Dalronia.Xml.FO.Borders.BorderSegment.InsetBorder;

namespace Dalronia.Xml.FO.IndexRanges {
    using AreaKind = Dalronia.Xml.FO.Formatting.AreaClasses;

    /// <summary>
    /// Table area whose borders are resolved in collapsed mode; its grid field is expected to hold
    /// a CollapsedBorderResolver, which the Grid property and AppendBackground rely on.
    /// </summary>
    internal class CollapsedBorderTable : TableColumnArea {

        #region Digest CTor

        protected CollapsedBorderTable(FoElement element, FoDocumentRenderer renderer, Area parent)
            : base(element, renderer, parent) {
        }

        #endregion

        #region API CTor

        public CollapsedBorderTable(Area parent, FoElement element, FoDocumentRenderer renderer)
            : base(parent, element, renderer) {
        }

        #endregion

        /// <summary>
        /// Drawing is left entirely to the renderer's collapsed-border routine, which receives the
        /// whole table rather than a single cell.
        /// </summary>
        public override void DrawCellBorder(BorderRenderer renderer, Point2D origin) {
            renderer.DrawCollapsedBorders(this, origin);
        }

        protected override void ResetLayout() {
            // Reloads the area's lengths from the resolver's padding, so any width written into
            // the frame during resolution shows up in the layout.
            areaLayout.Lengths = grid.Padding;
        }

        /// <summary>
        /// The getter uses an 'as' cast, so it returns null when the grid field holds any other
        /// resolver type; the setter stores the value without checking it.
        /// </summary>
        public CollapsedBorderTable.CollapsedBorderResolver Grid {
            get { return this.grid as CollapsedBorderTable.CollapsedBorderResolver; }
            set { this.grid = value; }
        }

        /// <summary>
        /// Paints each row group's background, then each row's background inside it, placing both
        /// along the writing mode's end vector relative to the table's before edge.
        /// </summary>
        protected override void AppendBackground(BackgroundPainter painter, Point2D origin) {
            Point2D start = new Point2D(origin.X, origin.Y);

            // Background and borders.
            foreach (RowGroup group in RowAreas.Groups) {
                // Loop through break-columns.
                Point2D groupStart = start + writingMode.EndVector * (group.Offset - areaLayout.BeforeEdge);

                // The group background keeps its full border area; only the row boxes below are
                // trimmed by border widths.
                painter.PaintBackground(groupStart, group.Placement.BorderArea, group.Element);

                foreach (Row row in group.Rows) {
                    // Loop through rows.
                    Point2D rowStart = groupStart + writingMode.EndVector * (row.Offset - group.Placement.BeforeEdge);
                    // Cloning keeps the trimming below from changing the row's stored placement.
                    FlowBox rowBox = row.Placement.BorderArea.Clone();
                    // HeaderRowIndex is -1 when the table has no header, which decides which rows
                    // count as a first row below.
                    bool hasHeader = (grid.HeaderRowIndex != -1);

                    // When the condition holds, the row's start edge moves in by the full
                    // RowHeights entry at its index; otherwise it moves by half of RowHeights[0].
                    // The end edge moves in by half of the next entry. For example, with
                    // RowHeights[0] = 4 and RowHeights[1] = 2, a first row moves in 2 at the start
                    // and 1 at the end. A row whose index has reached RowCount has no next entry,
                    // so its end edge does not move.
                    if (!hasHeader && row.ColumnIndex > lastColumn || hasHeader && row.ColumnIndex != 0) {
                        // Shift begin border anchor.
                        rowBox.CrossStart += Grid.Grid.RowHeights[row.ColumnIndex];
                    } else
                        rowBox.CrossStart += Grid.Grid.RowHeights[0] / 2;

                    // Shift end border anchor.
                    rowBox.CrossEnd -= (row.ColumnIndex < Grid.RowCount ? Grid.Grid.RowHeights[row.ColumnIndex + 1] / 2 : 0);

                    painter.PaintBackground(rowStart, rowBox, row.Element);
                }
            }
        }

        /// <summary>
        /// Reports this area as a table to anything that checks the display kind.
        /// </summary>
        public override AreaKindType Display {
            get { return AreaKind.Table; }
        }

        #region Type of TableSec

        /// <summary>
        /// Wraps algorithms for layouting rows and borders of table.
        /// </summary>
        public class CollapsedBorderResolver : TableColumnArea.WidthDistributor {

            #region Protected data

            /// <summary>
            /// Resolved border grid, built by Resolve and later changed in place by OnSplit and
            /// OnSplitRows.
            /// </summary>
            protected CollapsedBorderTable.BorderGrid grid;

            #endregion

            #region Ctor from digest

            public CollapsedBorderResolver(TableLayout table)
                : base(table) {
            }

            #endregion

            #region Overrided/public methods

            /// <summary>
            /// Every cell is created as a BorderSegment, so each cell can carry both the span it
            /// had before collapsing and a separate copy for collapsed widths.
            /// </summary>
            protected override TableLayout.TableGrid.GridCell CreateCell(FoElement element, Area area, byte mode) {
                return new CollapsedBorderTable.BorderSegment(element, area);
            }

            /// <summary>
            /// Picks one border for each cell boundary, working row by row and then column by
            /// column. Where two borders compete, the neighbour's border wins when IsAtLeast holds.
            /// An empty side falls back to the row's own border, and then to the table's. Each
            /// horizontal boundary is closed with ResolveRowHeight before the next row starts,
            /// because that call sizes and clears the queued edges.
            /// </summary>
            protected override void Resolve() {
                this.gridBox = BoxSpacing.Create(table, true, 0, 3);

                // With no rows or columns no BorderGrid is created, so the grid field is left as
                // it was.
                if (this.RowCount == 0 || this.ColumnCountValue == 0)
                    return;

                // The grid gets RowCount+1 horizontal boundaries and ColumnCount+1 vertical
                // boundaries.
                this.grid = new CollapsedBorderTable.BorderGrid(this.ColumnCountValue, this.RowCount, this.gridBox);

                // Working box of fallback borders: the top and bottom come from the first and last
                // rows, with the table's borders used where those rows have none.
                BoxSpacing.ExtendedBox layout = (BoxSpacing.ExtendedBox)BoxSpacing.Create(Orientation.RightUp, 3);
                TableLayout.TableGrid.GridRow head = gridRows[0];
                TableLayout.TableGrid.GridRow tail = gridRows[RowCount - 1];
                // Cloning gives the working box its own copy, so later length changes do not write
                // into the row's spec.
                layout.Before = InsetBorder.IsEmpty(head.BoxSpan.Before) ? gridBox.Before : head.BoxSpan.Before.Clone();
                layout.After = InsetBorder.IsEmpty(tail.BoxSpan.After) ? gridBox.After : tail.BoxSpan.After.Clone();
                BorderSpecification extraBefore = ((BoxSpacing.ExtendedBox)this.gridBox).ExtraBefore;
                BorderSpecification extraAfter = ((BoxSpacing.ExtendedBox)this.gridBox).ExtraAfter;
                BorderSpecification start = this.gridBox.Start;
                BorderSpecification end = this.gridBox.End;

                for (int i = 0; i < this.RowCount; i++) {
                    TableLayout.TableGrid.GridRow _row = this.gridRows[i];
                    TableLayout.TableGrid.GridRow _prevRow = i == 0 ? null : this.gridRows[i - 1];
                    // Calculate layout.
                    layout.Start = InsetBorder.IsEmpty(_row.BoxSpan.Start) ? start : _row.BoxSpan.Start;
                    layout.End = InsetBorder.IsEmpty(_row.BoxSpan.End) ? end : _row.BoxSpan.End;
                    layout.ExtraBefore = InsetBorder.IsEmpty(((BoxSpacing.ExtendedBox)_row.BoxSpan).ExtraBefore) ? extraBefore : ((BoxSpacing.ExtendedBox)_row.BoxSpan).ExtraBefore;
                    layout.ExtraAfter = InsetBorder.IsEmpty(((BoxSpacing.ExtendedBox)_row.BoxSpan).ExtraAfter) ? extraAfter : ((BoxSpacing.ExtendedBox)_row.BoxSpan).ExtraAfter;

                    // Between rows, the previous row's ExtraBefore replaces the current one when
                    // it is at least as strong, so the inner horizontal fallback favours the row
                    // above.
                    if (_prevRow != null) {
                        BorderSpecification _prevVBranchWidth = ((BoxSpacing.ExtendedBox)_prevRow.BoxSpan).ExtraBefore;
                        if (_prevVBranchWidth.IsAtLeast(layout.ExtraBefore)) {
                            layout.ExtraBefore = _prevVBranchWidth;
                        }
                    }

                    // For each cell, handles the top boundary, the start boundary, the last
                    // vertical boundary and, in the last row, the bottom boundary.
                    for (int j = 0; j < this.ColumnCountValue; j++) {
                        TableLayout.TableGrid.GridCell _cell = this.gridRows[i, j];
                        TableLayout.TableGrid.GridCell _prevCell = this.gridRows[i - 1, j];

                        // The first row's top boundary takes the cell's before border or the
                        // table's top fallback. That spec is queued as a first edge and later gets
                        // half the boundary width.
                        if (i == 0) {
                            this.grid.EndEdges[0, j] = _cell == null || InsetBorder.IsEmpty(_cell.BoxSpan.Before) ? layout.Before : _cell.BoxSpan.Before.Clone();
                            this.grid.CollectEdge(_cell, null, true);
                        } else if (_cell == null || _cell.IsLeading) {
                            // Inner horizontal boundaries are settled only where the cell is
                            // missing or leading. Its own before border is tried first, and then
                            // the trailing cell above replaces it when its after border is at
                            // least as strong.
                            if (_cell != null && !InsetBorder.IsEmpty(_cell.BoxSpan.Before))
                                this.grid.EndEdges[i, j] = _cell.BoxSpan.Before.Clone();
                            if (_prevCell != null && _prevCell.IsTrailing && !InsetBorder.IsEmpty(_prevCell.BoxSpan.After) && _prevCell.BoxSpan.After.IsAtLeast(this.grid.EndEdges[i, j]))
                                this.grid.EndEdges[i, j] = _prevCell.BoxSpan.After.Clone();
                            // When neither cell exists the slot stays null and ResolveRowHeight
                            // skips it. Otherwise an unset slot gets the row fallback, the upper
                            // cell's after edge is queued and the lower cell's before border is
                            // zeroed, so the shared edge is drawn once.
                            if (_cell != null || _prevCell != null) {
                                if ((object)this.grid.EndEdges[i, j] == null)
                                    this.grid.EndEdges[i, j] = layout.ExtraBefore;
                                this.grid.CollectEdge(_prevCell, _cell, false);
                            }
                        }

                        // The first vertical boundary takes the cell's start border or the row's
                        // start fallback. SetEdgeLengths then gives the cell half that width, for
                        // example 1.5 for a border of length 3.
                        if (j == 0) {
                            this.grid.StartEdges[i, 0] = _cell == null || InsetBorder.IsEmpty(_cell.BoxSpan.Start) ? layout.Start : _cell.BoxSpan.Start.Clone();
                            this.grid.SetEdgeLengths(_cell, null, this.grid.StartEdges[i, 0].Length);
                        } else if (_cell == null || _cell.HasContentFlag) {
                            // Inner vertical boundaries follow the same pattern: own start border
                            // first, then the left neighbour's end border when it is at least as
                            // strong, and the ExtraAfter fallback when the slot is still unset.
                            // Each cell then gets half the width.
                            if (_cell != null && !InsetBorder.IsEmpty(_cell.BoxSpan.Start))
                                this.grid.StartEdges[i, j] = _cell.BoxSpan.Start.Clone();
                            TableLayout.TableGrid.GridCell _prevCell1 = this.gridRows[i, j - 1];
                            if (_prevCell1 != null && _prevCell1.IsFirstRow && !InsetBorder.IsEmpty(_prevCell1.BoxSpan.End) && _prevCell1.BoxSpan.End.IsAtLeast(this.grid.StartEdges[i, j]))
                                this.grid.StartEdges[i, j] = _prevCell1.BoxSpan.End.Clone();
                            if (_cell != null || _prevCell1 != null) {
                                if ((object)this.grid.StartEdges[i, j] == null)
                                    this.grid.StartEdges[i, j] = layout.ExtraAfter;
                                this.grid.SetEdgeLengths(_cell, _prevCell1, this.grid.StartEdges[i, j].Length);
                            }
                        }

                        // The closing vertical boundary sits at column index ColumnCount, one past
                        // the last cell.
                        if (j == this.ColumnCountValue - 1) {
                            this.grid.StartEdges[i, this.ColumnCountValue] = _cell == null || InsetBorder.IsEmpty(_cell.BoxSpan.End) ? layout.End : _cell.BoxSpan.End.Clone();
                            this.grid.SetEdgeLengths(null, _cell, this.grid.StartEdges[i, this.ColumnCountValue].Length);
                        }

                        // The bottom boundary is only recorded here; its width is applied later in
                        // Finish.
                        if (i == this.RowCount - 1) {
                            this.grid.EndEdges[this.RowCount, j] = _cell == null || InsetBorder.IsEmpty(_cell.BoxSpan.After) ? layout.After : _cell.BoxSpan.After.Clone();
                        }
                    }
                    // Measures boundary i, meaning the top of row i. For i = 0 the index passed is
                    // -1, so the queued top edges get half the width.
                    this.grid.ResolveRowHeight(i - 1);
                }
                // Queues the last row's after edges, sizes them from the bottom boundary, and then
                // writes the outer widths into the frame.
                this.grid.Finish(this.gridRows[this.RowCount - 1]);
            }

            /// <summary>
            /// Rebuilds the bottom boundary below rowIndex after a split. For each column it uses a
            /// fresh box of the cell's owner, falling back to the row's after border or the
            /// table's.
            /// </summary>
            public override void OnSplitRows(int rowIndex) {
                BoxSpacing layout = BoxSpacing.Create(table, true, 0, 3);
                TableLayout.TableGrid.GridRow source = this.gridRows[rowIndex];
                // The table box is built again here instead of reading gridBox, so this fallback
                // is not affected by widths already written into gridBox.
                BorderSpecification beforeBorder = BorderSpecification.IsEmpty(source.BoxSpan.After) ? layout.After : source.BoxSpan.After.Clone();

                for (int j = 0; j < this.ColumnCountValue; j++) {
                    TableLayout.TableGrid.GridCell _cell = this.gridRows[rowIndex, j];
                    if (_cell != null) {
                        BoxSpacing box = BoxSpacing.Create(_cell.Owner, true, writingMode, 3);
                        // BoxSpacing.Create gives the uncollapsed after border, which ignores any
                        // lengths changed during Resolve.
                        this.grid.EndEdges[rowIndex + 1, j] = BorderSpecification.IsEmpty(box.After) ? beforeBorder : box.After.Clone();
                    } else {
                        this.grid.EndEdges[rowIndex + 1, j] = beforeBorder;
                    }
                }
                // AddRowCells measures the grid's last boundary (rowCount), so the widths set
                // above are sized here only when rowIndex + 1 is that boundary, as happens when
                // OnSplit passes RowCount - 1.
                this.grid.AddRowCells(source);

                // Clones before writing so the after spec shared with the table box is not
                // changed; the table's bottom then gets half the boundary width.
                this.gridBox.After = this.gridBox.After.Clone();
                this.gridBox.After.Length = this.grid.RowHeights[rowIndex + 1] / 2;
                this.gridBox.After.Style = this.grid.RowHeights[rowIndex + 1] > 0 ? (byte)7 : (byte)0;
            }

            /// <summary>
            /// Rebuilds the borders at a split: row rowIndex becomes the top of the continuing
            /// part, under the header row when there is one, and the boundary to the next row is
            /// resolved again. The stored top row height is then replaced, and the bottom is
            /// rebuilt through OnSplitRows.
            /// </summary>
            public override void OnSplit(int rowIndex) {
                BoxSpacing layout = BoxSpacing.Create(table, true, 0, 3);
                TableLayout.TableGrid.GridRow _rowSource = this.gridRows[rowIndex];
                TableLayout.TableGrid.GridRow _nextRow = rowIndex + 1 < this.RowCount ? this.gridRows[rowIndex + 1] : null;

                TableLayout.TableGrid.GridRow headerSource = null;
                BorderSpecification beforeBorder = null;
                BorderSpecification _newBorder;
                // Without a header, the top fallback is the row's before border or the table's.
                // With a header, the fallback is the row's or the table's ExtraBefore, and the
                // header's ExtraBefore replaces it when it is at least as strong.
                if (this.headerIndex == -1) {
                    beforeBorder = BorderSpecification.IsEmpty(_rowSource.BoxSpan.Before) ? layout.Before : _rowSource.BoxSpan.Before.Clone();
                } else {
                    headerSource = this.gridRows[this.headerIndex];
                    _newBorder = (_rowSource.BoxSpan as BoxSpacing.ExtendedBox).ExtraBefore.Clone();
                    beforeBorder = BorderSpecification.IsEmpty(_newBorder) ? (layout as BoxSpacing.ExtendedBox).ExtraBefore.Clone() : _newBorder.Clone();
                    if (headerSource != null) {
                        if ((_newBorder = (headerSource.BoxSpan as BoxSpacing.ExtendedBox).ExtraBefore).IsAtLeast(beforeBorder)) {
                            beforeBorder = _newBorder;
                        }
                    }
                }
                BorderSpecification afterBorder = null, _newBorder1;
                // Fallback for the boundary to the next row: the next row's ExtraBefore or the
                // table's. The current row's own ExtraBefore replaces it when it is at least
                // beforeBorder.
                if (_nextRow != null) {
                    _newBorder1 = (_nextRow.BoxSpan as BoxSpacing.ExtendedBox).ExtraBefore.Clone();
                    afterBorder = BorderSpecification.IsEmpty(_newBorder1) ? (layout as BoxSpacing.ExtendedBox).ExtraBefore.Clone() : _newBorder1.Clone();
                    if ((_newBorder1 = (_rowSource.BoxSpan as BoxSpacing.ExtendedBox).ExtraBefore.Clone()).IsAtLeast(beforeBorder))
                        afterBorder = _newBorder1;
                }

                // Separate list for the next-boundary edges, so that the ResolveRowHeight call for
                // the top boundary, which uses the shared pending list, does not size them.
                ArrayList _newAfterHBranchW = new ArrayList();

                for (int j = 0; j < this.ColumnCountValue; j++) {
                    TableLayout.TableGrid.GridCell _cell = this.gridRows[rowIndex, j];
                    TableLayout.TableGrid.GridCell _headerCell = headerSource != null ? this.gridRows[this.headerIndex, j] : null;
                    TableLayout.TableGrid.GridCell _nextCell = _nextRow != null ? this.gridRows[rowIndex + 1, j] : null;

                    // Both boundaries are cleared first so the winner comparisons below start from
                    // nothing, as they do on a freshly built grid.
                    this.grid.EndEdges[rowIndex, j] = null;
                    if (_nextRow != null)
                        this.grid.EndEdges[rowIndex + 1, j] = null;

                    // Cell borders are reset from fresh owner boxes, which undoes the zeroing and
                    // lengths that Resolve put on these specs.
                    if (_cell != null) {
                        BoxSpacing _layoutFullTable = BoxSpacing.Create(_cell.Owner, true, writingMode, 3);
                        _cell.BoxSpan.Before = _layoutFullTable.Before;
                        _cell.BoxSpan.After = _layoutFullTable.After;
                    }
                    if (_headerCell != null) {
                        BoxSpacing _layoutFullTable = BoxSpacing.Create(_headerCell.Owner, true, writingMode, 3);
                        _headerCell.BoxSpan.After = _layoutFullTable.After;
                    }
                    if (_nextCell != null) {
                        BoxSpacing _layoutFullTable = BoxSpacing.Create(_nextCell.Owner, true, writingMode, 3);
                        _nextCell.BoxSpan.Before = _layoutFullTable.Before;
                    }

                    // The header cell's after border wins over the cell's before border when it is
                    // at least as strong.
                    if (_cell != null && !BorderSpecification.IsEmpty(_cell.BoxSpan.Before))
                        this.grid.EndEdges[rowIndex, j] = _cell.BoxSpan.Before.Clone();
                    if (_headerCell != null && !BorderSpecification.IsEmpty(_headerCell.BoxSpan.After) && _headerCell.BoxSpan.After.IsAtLeast(this.grid.EndEdges[rowIndex, j]))
                        this.grid.EndEdges[rowIndex, j] = _headerCell.BoxSpan.After.Clone();

                    // With a header and no cell in either row at this column, the slot stays null
                    // and does not count toward the boundary width.
                    if ((object)this.grid.EndEdges[rowIndex, j] == null) {
                        if (headerSource == null || _cell != null || _headerCell != null)
                            this.grid.EndEdges[rowIndex, j] = beforeBorder;
                    }

                    // Under a header, the header cell's after edge is queued and the row's before
                    // border is zeroed. Without one, the row's before edge is queued as a first
                    // edge.
                    if (headerSource != null)
                        this.grid.CollectEdge(_headerCell, _cell, false);
                    else
                        this.grid.CollectEdge(_cell, null, true);

                    // Same rules as the inner boundaries in Resolve, but the edges go into the
                    // separate list and the fallback is afterBorder.
                    if (_nextRow != null) {
                        if (_nextCell == null || _nextCell.IsLeading) {
                            if (_nextCell != null && !BorderSpecification.IsEmpty(_nextCell.BoxSpan.Before))
                                this.grid.EndEdges[rowIndex + 1, j] = _nextCell.BoxSpan.Before.Clone();
                            if (_cell != null && _cell.IsTrailing && !BorderSpecification.IsEmpty(_cell.BoxSpan.After) && _cell.BoxSpan.After.IsAtLeast(this.grid.EndEdges[rowIndex + 1, j]))
                                this.grid.EndEdges[rowIndex + 1, j] = _cell.BoxSpan.After.Clone();
                            if (_cell != null || _nextCell != null) {
                                if ((object)this.grid.EndEdges[rowIndex + 1, j] == null)
                                    this.grid.EndEdges[rowIndex + 1, j] = afterBorder;
                                this.grid.CollectEdge(_cell, _nextCell, false, _newAfterHBranchW);
                            }
                        }
                    }
                }

                // Without a header this measures boundary 0 and halves the lengths. With a header
                // it measures boundary rowIndex and applies the full width.
                this.grid.ResolveRowHeight(headerSource == null ? -1 : rowIndex - 1);
                if (_nextRow != null) {
                    // Measures boundary rowIndex+1 and sizes only the next-row edges collected
                    // above.
                    this.grid.ResolveRowHeight(rowIndex, _newAfterHBranchW);
                }

                // The continuing table's top border gets half the width of the new top boundary;
                // it is cloned first so the shared spec stays unchanged.
                this.gridBox.Before = this.gridBox.Before.Clone();
                this.gridBox.Before.Length = this.grid.RowHeights[rowIndex] / 2;
                this.gridBox.Before.Style = this.grid.RowHeights[rowIndex] > 0 ? (byte)7 : (byte)0;

                // Copying into slot 0 lets UpdateFrameSpacing and AppendBackground, which read
                // RowHeights[0], see the split row's top as the table top.
                this.grid.RowHeights[0] = this.grid.RowHeights[rowIndex];
                // Rebuilds the bottom boundary from the last row, the one case where OnSplitRows
                // sizes the boundary it just filled.
                this.OnSplitRows(RowCount - 1);
            }

            /// <summary>
            /// Returns the table's cell-style height, capped by the leading main extent except in
            /// the Maximum phase. For example, height 120 with extent 100 gives 100 outside Maximum
            /// and 120 in it. NaN passes through unchanged, and magnitudes below 0.01 become 0.
            /// </summary>
            protected override double GetColumnWidth(FormatState state, TableLayout.LayoutPhase phase) {
                double _height = table.CellStyle.Height;

                if (!double.IsNaN(_height) && _height > state.Leading.MainExtent && phase != TableLayout.LayoutPhase.Maximum)
                    _height = state.Leading.MainExtent;

                if (Math.Abs(_height) < 0.01)
                    _height = 0;

                return _height;
            }

            /// <summary>
            /// Rows are built with the resolver's writing mode and the same 3 used by every other
            /// BoxSpacing.Create call in this class.
            /// </summary>
            protected override TableLayout.TableGrid.GridRow CreateRow(FoElement element, TableLayout.TableGrid.GridRowGroup rowGroup) {
                return new TableLayout.TableGrid.GridRow(element, rowGroup, writingMode, 3);
            }

            #endregion

            #region Public properties

            public CollapsedBorderTable.BorderGrid Grid {
                get { return grid; }
            }

            #endregion
        }

        #endregion

        #region Type of TableCell

        /// <summary>
        /// Cell type that keeps two border boxes: BoxSpan holds collapsed widths, and CellSpan, in
        /// copies, points at the origin cell's box.
        /// </summary>
        public class BorderSegment : TableColumnArea.ColumnCell {

            #region API CTor

            public BorderSegment(FoElement element, Area area)
                : base(element, area, 1) {
            }

            #endregion

            #region Overrided/public methods

            /// <summary>
            /// The border box is taken from a new EndSpaceArea that wraps the element, not from the
            /// passed area directly.
            /// </summary>
            public override void Init(Area area, byte mode) {
                this.ownerCell = new EndSpaceArea(area, this.Element, area.Properties.Context);
                this.BoxSpan = BoxSpacing.Create(this.ownerCell, true, mode, 3);
            }

            /// <summary>
            /// MemberwiseClone is shallow, so the copy's CellSpan is the very box the original cell
            /// uses as BoxSpan. SetEdgeLengths on a non-origin copy therefore widens the origin
            /// cell's borders, taking the maximum over every copy.
            /// </summary>
            public override TableLayout.TableGrid.GridCell Clone() {
                CollapsedBorderTable.BorderSegment copy = this.MemberwiseClone() as CollapsedBorderTable.BorderSegment;
                copy.CellSpan = copy.BoxSpan;
                copy.BoxSpan = copy.BoxSpan.Clone();
                // The copy is marked as a non-origin part of a span, with content, break, edit and
                // span-end flags off, so only the original cell reports those.
                copy.IsOrigin = false;
                copy.hasContent = false;
                copy.isBreakable = false;
                copy.isEditable = false;
                copy.isSpanEnd = false;

                return copy;
            }

            #endregion
        }

        #endregion

        #region Type of TableSecChip

        /// <summary>
        /// Holds one border spec for every boundary of a rows-by-columns grid, along with the
        /// resolved width of each horizontal boundary and the frame box where the outer widths are
        /// written.
        /// </summary>
        public class BorderGrid {

            #region Protected data

            protected int columnCount;

            protected int rowCount;

            /// <summary>
            /// Vertical boundaries, indexed by row and by 0..columnCount; index columnCount is the
            /// table's end side.
            /// </summary>
            protected BorderSpecification[,] startEdges;

            /// <summary>
            /// Horizontal boundaries, indexed by 0..rowCount and by column; row 0 is the table top
            /// and row rowCount is the bottom.
            /// </summary>
            protected BorderSpecification[,] endEdges;

            /// <summary>
            /// Widest border on each horizontal boundary, one entry per endEdges row, set by
            /// ResolveRowHeight.
            /// </summary>
            protected double[] rowHeights;

            protected bool[,] collapsed;

            /// <summary>
            /// Table box that receives the outer widths; the constructor's 'as' cast leaves it null
            /// for a box that is not an ExtendedBox.
            /// </summary>
            protected BoxSpacing frame;

            /// <summary>
            /// Queue of horizontal edge specs waiting for their boundary width. Each CollectEdge
            /// call adds to it, and ResolveRowHeight sizes the queued specs and clears it.
            /// </summary>
            protected ArrayList pendingEdges = new ArrayList();

            #endregion

            #region Ctors

            /// <summary>
            /// Array sizes follow the boundary counts: for 2 rows and 3 columns there are 2x4
            /// vertical slots, 3x3 horizontal slots and 3 row heights.
            /// </summary>
            public BorderGrid(int columns, int rows, BoxSpacing box) {
                this.columnCount = columns;
                this.rowCount = rows;
                this.startEdges = new InsetBorder[rowCount, columnCount + 1];
                this.endEdges = new InsetBorder[rowCount + 1, columnCount];
                this.rowHeights = new double[rowCount + 1];
                this.frame = box as BoxSpacing.ExtendedBox;
            }

            #endregion

            #region Public properties

            public int ColumnCount {
                get { return columnCount; }
            }

            public int RowCount {
                get { return rowCount; }
            }

            public BorderSpecification[,] StartEdges {
                get { return startEdges; }
                set { startEdges = value; }
            }

            public BorderSpecification[,] EndEdges {
                get { return endEdges; }
                set { endEdges = value; }
            }

            public double[] RowHeights {
                get { return rowHeights; }
                set { rowHeights = value; }
            }

            public bool[,] Collapsed {
                get { return collapsed; }
                set { collapsed = value; }
            }

            public BoxSpacing Frame {
                get { return frame; }
            }

            #endregion

            #region Public methods

            /// <summary>
            /// Splits a vertical border width between the two cells that share it and marks both
            /// sides as drawn (style 7). Width 4 gives each cell 2. A non-origin cell also widens
            /// its CellSpan side to that half when it is larger than before.
            /// </summary>
            public void SetEdgeLengths(TableLayout.TableGrid.GridCell startCell, TableLayout.TableGrid.GridCell endCell, double width) {
                if (startCell != null) {
                    startCell.BoxSpan.Start.Style = 7;
                    startCell.BoxSpan.Start.Length = width / 2;
                    if (!startCell.IsOrigin) {
                        startCell.CellSpan.Start.Length = Math.Max(startCell.CellSpan.Start.Length, width / 2);
                    }
                }
                if (endCell != null) {
                    endCell.BoxSpan.End.Style = 7;
                    endCell.BoxSpan.End.Length = width / 2;
                    if (!endCell.IsOrigin) {
                        endCell.CellSpan.End.Length = Math.Max(endCell.CellSpan.End.Length, width / 2);
                    }
                }
            }

            /// <summary>
            /// Must run after the last row's boundary entries are filled, because it sizes the
            /// bottom edges and then copies the outer widths into the frame.
            /// </summary>
            public void Finish(TableLayout.TableGrid.GridRow row) {
                this.AddRowCells(row);
                this.UpdateFrameEdges(); // Calculate nominal bounding box; shift borders anchors.
                this.UpdateFrameSpacing(); // Write down bounding box parameters.
            }

            /// <summary>
            /// Queues the after edge of each cell in the row and sizes them from the grid's final
            /// boundary; entries that are not GridCells cast to null and are skipped.
            /// </summary>
            public void AddRowCells(TableLayout.TableGrid.GridRow row) {
                for (int i = 0; i < row.Cells.Count; i++) {
                    this.CollectEdge(row.Cells[i] as TableLayout.TableGrid.GridCell, null, false);
                }

                this.ResolveRowHeight(this.rowCount - 1);
            }

            #endregion

            #region Protected methods

            /// <summary>
            /// The frame's start and end sides take half of the widest border on the first and last
            /// vertical boundaries. Null slots are ignored, and a zero width sets the style to 0.
            /// </summary>
            protected void UpdateFrameEdges() {
                double toStart = 0, toEnd = 0;

                for (int i = 0; i < this.rowCount; i++) {
                    if ((object)this.startEdges[i, 0] != null)
                        toStart = Math.Max(toStart, this.startEdges[i, 0].Length);
                    if ((object)this.startEdges[i, this.columnCount] != null)
                        toEnd = Math.Max(toEnd, this.startEdges[i, this.columnCount].Length);
                }

                this.frame.Start = this.frame.Start.Clone();
                this.frame.Start.Length = toStart / 2;
                this.frame.Start.Style = toStart > 0 ? (byte)7 : (byte)0;
                this.frame.End = this.frame.End.Clone();
                this.frame.End.Length = toEnd / 2;
                this.frame.End.Style = toEnd > 0 ? (byte)7 : (byte)0;
            }

            /// <summary>
            /// Top and bottom of the frame take half of the first and last row heights; for
            /// example, a row height of 3 gives 1.5.
            /// </summary>
            protected void UpdateFrameSpacing() {
                this.frame.Before = this.frame.Before.Clone();
                this.frame.Before.Length = this.rowHeights[0] / 2;
                this.frame.Before.Style = this.rowHeights[0] > 0 ? (byte)7 : (byte)0;
                this.frame.After = this.frame.After.Clone();
                this.frame.After.Length = this.rowHeights[this.rowCount] / 2;
                this.frame.After.Style = this.rowHeights[this.rowCount] > 0 ? (byte)7 : (byte)0;
            }

            /// <summary>
            /// For a first edge, only the upper cell's before spec is queued. Otherwise the upper
            /// cell's after spec is queued and the lower cell's before border is set to zero, so
            /// the two cells do not both draw the shared edge. A null list means the shared pending
            /// list.
            /// </summary>
            public void CollectEdge(TableLayout.TableGrid.GridCell upper, TableLayout.TableGrid.GridCell lower, bool isFirst, ArrayList edges) {
                ArrayList _placeList = (edges == null) ? pendingEdges : edges;

                if (isFirst) {
                    if (upper != null) {
                        _placeList.Add(upper.BoxSpan.Before);
                    }
                } else {
                    if (upper != null) {
                        _placeList.Add(upper.BoxSpan.After);
                    }
                    if (lower != null) {
                        lower.BoxSpan.Before.Length = 0;
                        lower.BoxSpan.Before.Style = 0;
                    }
                }
            }

            public void CollectEdge(TableLayout.TableGrid.GridCell upper, TableLayout.TableGrid.GridCell lower, bool isFirst) {
                this.CollectEdge(upper, lower, isFirst, null);
            }

            /// <summary>
            /// Takes the widest non-null entry on boundary rowIndex+1 and gives it to every queued
            /// spec: half the width for the table top (rowIndex -1), the full width otherwise. It
            /// also stores the width in rowHeights.
            /// </summary>
            public void ResolveRowHeight(int rowIndex, ArrayList edges) {
                double _maxWidth = 0;

                int i;
                for (i = 0; i < this.columnCount; i++) {
                    if ((object)this.endEdges[rowIndex + 1, i] != null)
                        _maxWidth = Math.Max(_maxWidth, this.endEdges[rowIndex + 1, i].Length);
                }

                ArrayList _placeList = (edges == null) ? pendingEdges : edges;
                foreach (BorderSpecification edge in _placeList) {
                    edge.Length = (rowIndex == -1) ? _maxWidth / 2 : _maxWidth;
                    edge.Style = _maxWidth > 0 ? (byte)7 : (byte)0;
                }

                // For example, lengths 1, 3 and null on boundary 0 give rowHeights[0] = 3 and 1.5
                // on each queued top edge.
                this.rowHeights[rowIndex + 1] = _maxWidth;
                // The shared queue is cleared even when a separate list was sized, so edges queued
                // earlier do not reach the next boundary.
                pendingEdges.Clear();
            }

            public void ResolveRowHeight(int rowIndex) {
                this.ResolveRowHeight(rowIndex, null);
            }

            #endregion
        }

        #endregion
    }
}
