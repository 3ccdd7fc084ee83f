/*
 * Lays out a table inside a cell container and resolves the units of lengths read on that cell.
 * Arrange works in two ways. In a sizing pass (non-zero mode) it widens the current run to fit the
 * column widths or the stored optimum, then hands the position back. In the formatting pass it
 * formats the header and footer once through FormatPart, pushes their heights and the table's
 * border offsets onto the stage stack, and then steps through row groups with ArrangeSpannedCells.
 * Shared state lives on the table's TableLayoutContentData: Samples, Stops, StartAnchor/EndAnchor
 * and Extent/Pivot link the passes, and childGrid holds this pass's CellGrid. The
 * IAttributeEvaluator members turn pixel, em and percentage lengths into factors, taking
 * percentages of the parent or of the nearest block ancestor.
 */
using System;
using Dalronia.Collections;
using System.Diagnostics.CodeAnalysis;
using Dalronia.Formatting;
using Dalronia.Formatting.Contents;
using Dalronia.Formatting.Contents.Positions;
using Dalronia.Xml;

namespace Dalronia.Formatting.Layout
{
	using Edge = Dalronia.Side;
	using Axes = Dalronia.SideHelper;
	using LayoutResult = Dalronia.Formatting.Layout.ArrangeResult;
	using LayoutAction = Dalronia.Formatting.ContentFormatMode;
	using Span = Dalronia.Formatting.Layout.Direction;
	using ExpandableRange = Dalronia.FlowNode;
	using CellProperty = Dalronia.Formatting.Layout.DataKey;
	using SideFlags = Dalronia.Alignment2;
	using CssAttributeKind = Dalronia.Xml.Css.AttributeKind;
	using AttributeKind = Dalronia.Xml.Attributes.AttributeKind;
    public partial class CellLayout : Track.ITrackOwner, Dalronia.Xml.Attributes.IAttributeEvaluator
    {
        public const Edge Unset = (Edge)(-1);

        private double lastWidth;
        protected internal double Offset2;
        protected internal readonly IXmlNode xmlSource;
        [Dalronia.CodeMarkers.Untracked]
        protected internal CellLayout Parent;
        /// <summary>
        /// Its SourceNode is tested by FindNearestBlock: an ancestor whose content has no source
        /// node is passed over.
        /// </summary>
        protected internal readonly ContentElement Content2;
        [Dalronia.CodeMarkers.Tracked]
        protected internal readonly ContentFormatter style;
        [Dalronia.CodeMarkers.Tracked]
        protected internal readonly ContentMargins Extents;
        private bool isDirty;
        private bool hasTrailingSpace;
        [Dalronia.CodeMarkers.Tracked]
        protected internal readonly Span Span;
        [Dalronia.CodeMarkers.Tracked]
        protected internal readonly BaseMarginFormatter Definition;
        public double Offset;
        private double minimumHeight;
        [Dalronia.CodeMarkers.Tracked]
        private EmptyEnumerable childGrid;
        [Dalronia.CodeMarkers.Tracked]
        private readonly ChainedDictionary<CellProperty, object> cellMap;
        protected object PassState;

        #region Properties

        [Dalronia.CodeMarkers.Tracked]
        protected CellGrid FormatState
        {
            // The cast throws InvalidCastException if childGrid holds an EmptyEnumerable that is
            // not a CellGrid.
            get { return (CellGrid) childGrid; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Returns Done when a sizing pass finishes or every row group was arranged, and
        /// Stopped|Handled when there are no body rows, the table cannot start at originalContext,
        /// or a row group asks to propagate. The formatting pass needs Samples and Stops on
        /// TableLayoutContentData to be filled in already.
        /// </summary>
        public LayoutResult Arrange(
            [Dalronia.CodeMarkers.Tracked] LayoutState processContext,
            [Dalronia.CodeMarkers.Tracked] TableContentPosition context,
            [Dalronia.CodeMarkers.Untracked] TableContentPosition originalContext)
        {
            // Any non-zero mode is a sizing pass: no content is placed; the run is only widened,
            // and the method returns early.
            if (processContext.mode != 0)
            {
                // When the cell and its parent flow along the same After axis, the needed width is
                // built from the column widths. Otherwise the stored AxisValues optimum is used.
                if (Axes.IsSameAxis(Span.After, Parent.Span.After))
                {
                    double[] headWidths = new double[context.Table.Columns];
                    for (int column = 0; column < headWidths.Length; column++)
                    {
                        headWidths[column] = 0;
                    }

                    // The two branches are the same except for the width they read per cell: MinWidth
                    // in measure mode, MaxWidth otherwise.
                    if (processContext.mode == LayoutAction.Measure)
                    {
                        // First pass: single-column cells only, each column keeping the largest
                        // MinWidth. A cell is counted only in the column where it starts, so a
                        // cell spanning columns is not read again from the columns it covers.
                        for (int col = 0; col < context.Table.Columns; col++)
                        {
                            for (int row = 0; row < context.Table.HeaderRows + context.Table.BodyRows + context.Table.FooterRows; row++)
                            {
                                int dy;
                                TableContent.Cell tableElement = context.Table.GetCell(row, col, out dy);
                                if (tableElement != null && tableElement.Row + dy == row && tableElement.Column == col)
                                {
                                    if (tableElement.ColSpan > 1)
                                        continue;
                                    if (tableElement.MinWidth <= headWidths[col])
                                        continue;

                                    headWidths[col] = tableElement.MinWidth;
                                }
                            }
                        }

                        // Second pass: a spanning cell wider than the columns it covers spreads
                        // the shortfall evenly over them. For example, ColSpan 2 over widths 40
                        // and 20 (60) with MinWidth 80 adds 10 to each, giving 50 and 30. Spans
                        // are met left to right, so a later span sees widths already raised by an
                        // earlier one. Column + ColSpan must not exceed Columns.
                        for (int col = 0; col < context.Table.Columns; col++)
                        {
                            for (int row = 0; row < context.Table.HeaderRows + context.Table.BodyRows + context.Table.FooterRows; row++)
                            {
                                int dy;
                                TableContent.Cell tableElement = context.Table.GetCell(row, col, out dy);
                                if (tableElement != null && tableElement.Row + dy == row && tableElement.Column == col)
                                {
                                    if (tableElement.ColSpan == 1)
                                        continue;

                                    double spanWidth = 0;
                                    for (int i = 0; i < tableElement.ColSpan; i++)
                                    {
                                        spanWidth += headWidths[col + i];
                                    }

                                    if (tableElement.MinWidth <= spanWidth)
                                        continue;

                                    for (int i = 0; i < tableElement.ColSpan; i++)
                                    {
                                        headWidths[col + i] += (tableElement.MinWidth - spanWidth) / tableElement.ColSpan;
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // Same two passes as above, using each cell's MaxWidth.
                        for (int col = 0; col < context.Table.Columns; col++)
                        {
                            for (int row = 0; row < context.Table.HeaderRows + context.Table.BodyRows + context.Table.FooterRows; row++)
                            {
                                int dy;
                                TableContent.Cell tableElement = context.Table.GetCell(row, col, out dy);
                                if (tableElement != null && tableElement.Row + dy == row && tableElement.Column == col)
                                {
                                    if (tableElement.ColSpan > 1)
                                        continue;
                                    if (tableElement.MaxWidth <= headWidths[col])
                                        continue;

                                    headWidths[col] = tableElement.MaxWidth;
                                }
                            }
                        }

                        for (int col = 0; col < context.Table.Columns; col++)
                        {
                            for (int row = 0; row < context.Table.HeaderRows + context.Table.BodyRows + context.Table.FooterRows; row++)
                            {
                                int dy;
                                TableContent.Cell tableElement = context.Table.GetCell(row, col, out dy);
                                if (tableElement != null && tableElement.Row + dy == row && tableElement.Column == col)
                                {
                                    if (tableElement.ColSpan == 1)
                                        continue;

                                    double spanWidth = 0;
                                    for (int i = 0; i < tableElement.ColSpan; i++)
                                    {
                                        spanWidth += headWidths[col + i];
                                    }

                                    if (tableElement.MaxWidth <= spanWidth)
                                        continue;

                                    for (int i = 0; i < tableElement.ColSpan; i++)
                                    {
                                        headWidths[col + i] += (tableElement.MaxWidth - spanWidth) / tableElement.ColSpan;
                                    }
                                }
                            }
                        }
                    }

                    // The table needs the sum of all column widths along the inline direction.
                    double tableWidth = 0;
                    for (int i = 0; i < headWidths.Length; i++)
                    {
                        tableWidth += headWidths[i];
                    }

                    // The run is only ever grown, never shrunk. For example, a run of 300 and a
                    // table of 350 expand it by 50 on the End side.
                    if (processContext.currentRun.GetSize(Span.End) < tableWidth)
                    {
                        ((ExpandableRange) processContext.currentRun).Expand(tableWidth - processContext.currentRun.GetSize(Span.End), Span.End);
                    }

                }
                else
                {
                    // The other-axis case widens the run along the parent's End side to the stored
                    // optimum; a NaN optimum, or one no larger than the run, leaves it unchanged.
                    SideMap<Interval> originalProcessContents = AxisValues;
                    if (!Double.IsNaN(originalProcessContents[Parent.Span.End].Optimum) && originalProcessContents[Parent.Span.End].Optimum > processContext.currentRun.GetSize(Parent.Span.End))
                    {
                        ((ExpandableRange) processContext.currentRun).Expand(originalProcessContents[Parent.Span.End].Optimum - processContext.currentRun.GetSize(Parent.Span.End),
                            Parent.Span.End);
                    }
                }

                // The sizing pass ends by handing context back to originalContext and dropping
                // Samples and AxisValues. FormatPart indexes Samples by column, so Samples has to
                // be set again before the formatting pass reaches it.
                context.Apply(originalContext);
                context.Table.TableLayoutContentData.Samples = null;
                AxisValues = null;

                return LayoutResult.Done;
            }

            // StartAnchor doubles as the "header already formatted" flag that FormatPart sets.
            // Later passes reuse the cached Extent, and FormatPart would throw if called twice.
            if (context.Table.HeaderRows > 0 && context.Table.TableLayoutContentData.StartAnchor == null)
                context.Table.TableLayoutContentData.Extent = FormatPart(ContentLayout.Head, context, processContext);

            // Although formatting happens once, the header height is pushed onto the stage's
            // extent and both Before entries on every formatting pass.
            if (context.Table.HeaderRows > 0)
            {
                processContext.Kind.TopStage.Extent.Append(context.Table.TableLayoutContentData.Extent, false);
                processContext.Kind.TopStage.Get(Span.Before, true).Prepend(context.Table.TableLayoutContentData.Extent, false);
                processContext.Kind.TopStage.Get(Span.Before, false).Prepend(context.Table.TableLayoutContentData.Extent, false);
            }

            // Same as the header, with EndAnchor as the flag and Pivot holding the footer height.
            if (context.Table.FooterRows > 0 && context.Table.TableLayoutContentData.EndAnchor == null)
                context.Table.TableLayoutContentData.Pivot = FormatPart(ContentLayout.Foot, context, processContext);

            if (context.Table.FooterRows > 0)
            {
                processContext.Kind.TopStage.Get(Span.After, true).Append(context.Table.TableLayoutContentData.Pivot, false);
                processContext.Kind.TopStage.Get(Span.After, false).Append(context.Table.TableLayoutContentData.Pivot, false);
            }

            double tableBegin = 0d, tableEnd = 0d;

            // With WidthMode 0 the table's offsets come from the first and last selected Stops.
            // With separate borders, half the vertical spacing is added: Stops[0].First 4 and
            // spacing 6 give a tableBegin of 7. When borders are collapsed, half the stop value is
            // taken instead: 4 gives 2. SelectedIndex must be at least 1.
            if (context.Table.WidthMode == 0)
            {
                if (context.Table.Rows[0].SeparateBorders)
                {
                    double borderHalf = context.Table.Rows[0].VerticalSpacing / 2d;
                    tableBegin = context.Table.TableLayoutContentData.Stops[0].First + borderHalf;
                    tableEnd = context.Table.TableLayoutContentData.Stops[context.Table.TableLayoutContentData.SelectedIndex - 1].Second + borderHalf;
                }
                else
                {
                    tableBegin = context.Table.TableLayoutContentData.Stops[0].First / 2d;
                    tableEnd = context.Table.TableLayoutContentData.Stops[context.Table.TableLayoutContentData.SelectedIndex - 1].Second / 2d;
                }
            }
            else
            {
                // In the other width mode tableBegin stays 0 and only the end offset is taken from
                // the last selected stop.
                tableEnd = context.Table.TableLayoutContentData.Stops[context.Table.TableLayoutContentData.SelectedIndex - 1].Second;
                if (context.Table.Rows[context.Table.Rows.Length - 1].SeparateBorders)
                {
                    tableEnd += context.Table.Rows[0].VerticalSpacing / 2d;
                }
            }

            // The leading offset goes in front of both Before entries and at the end of the
            // extent; the trailing offset is appended to both After entries.
            processContext.Kind.TopStage.Get(Span.Before, true).Prepend(tableBegin, false);
            processContext.Kind.TopStage.Get(Span.Before, false).Prepend(tableBegin, false);
            processContext.Kind.TopStage.Extent.Append(tableBegin, false);

            processContext.Kind.TopStage.Get(Span.After, true).Append(tableEnd, false);
            processContext.Kind.TopStage.Get(Span.After, false).Append(tableEnd, false);

            // A fresh grid per formatting pass; FormatState reads it back.
            childGrid = new CellGrid(context);
            // With no body rows, only the header, footer and border offsets have been pushed.
            if (context.Table.BodyRows == 0)
                return LayoutResult.Stopped | LayoutResult.Handled;

            if (!context.CanStartAt(originalContext))
            {
                context.Apply(originalContext);
                return LayoutResult.Stopped | LayoutResult.Handled;
            }

            do
            {
                // An unbounded or NaN After size is clamped to the stage width, or to 1000000 when
                // that width is infinite too. Both currentRun and leftRun get the same value.
                if (Double.IsNaN(processContext.leftRun[Span.After]) || Double.IsInfinity(processContext.leftRun[Span.After]))
                {
                    if (Double.IsInfinity(processContext.Kind.Width))
                        processContext.currentRun[Span.After] = processContext.leftRun[Span.After] = 1000000;
                    else
                        processContext.currentRun[Span.After] = processContext.leftRun[Span.After] = processContext.Kind.Width;
                }

                // Each row group is arranged in turn. A Propagate bit stops the whole table at
                // once; otherwise the loop runs until NextRowGroup2 returns false.
                LayoutResult r = ArrangeSpannedCells(processContext, context, originalContext);
                if ((r & LayoutResult.Propagate) != 0)
                {
                    return LayoutResult.Stopped | LayoutResult.Handled;
                }
            } while (context.NextRowGroup2(originalContext));

            return LayoutResult.Done | LayoutResult.Handled;
        }

        /// <summary>
        /// Lays out every cell of the header or footer in its own cloned LayoutState, narrowed to
        /// the cell's column range minus spacing and borders. It records each cell's placement and
        /// size in new grids on TableLayoutContentData and returns the part's total height. Samples
        /// and Stops must already be set, and a part can be formatted only once.
        /// </summary>
        private double FormatPart(ContentLayout partType, TableContentPosition context, LayoutState processContext)
        {
            Dalronia.Collections.DynamicArray2D<GridCell<CellPlacement2>> partialElements;

            int partStart;
            CellGrid partSizes;
            // partStart turns a row index within the part into a row index of the whole table: 0
            // for the header, and header plus body rows for the footer. Any other partType throws
            // ArgumentException.
            switch (partType)
            {
                case ContentLayout.Head:
                    if (context.Table.TableLayoutContentData.StartAnchor != null)
                        throw new InvalidOperationException("Head have already formatted.");
                    partStart = 0;
                    context.Table.TableLayoutContentData.StartSegments = new Dalronia.Collections.DynamicArray2D<GridCell<CellPlacement2>>(context.Table.HeaderRows, context.Table.Columns, false);
                    partialElements = context.Table.TableLayoutContentData.StartSegments;
                    context.Table.TableLayoutContentData.StartAnchor = new CellGrid(context.Table.HeaderRows, context.Table.Columns);
                    partSizes = context.Table.TableLayoutContentData.StartAnchor;
                    break;
                case ContentLayout.Foot:
                        if (context.Table.TableLayoutContentData.EndAnchor != null)
                            throw new InvalidOperationException("Foot have already formatted.");
                        partStart = context.Table.HeaderRows + context.Table.BodyRows;
                        context.Table.TableLayoutContentData.EndSegments = new Dalronia.Collections.DynamicArray2D<GridCell<CellPlacement2>>(context.Table.FooterRows, context.Table.Columns, false);
                        partialElements = context.Table.TableLayoutContentData.EndSegments;
                        context.Table.TableLayoutContentData.EndAnchor = new CellGrid(context.Table.FooterRows, context.Table.Columns);
                        partSizes = context.Table.TableLayoutContentData.EndAnchor;
                    break;
                default:
                    throw new ArgumentException("partType");
            }

            foreach (TableContentPosition.CellPlacement element in context.BuildPartPlacements(partType))
            {
                // Each cell is formatted in its own clone, so edits to runs and stages do not
                // reach the caller's state.
                LayoutState processContext2 = processContext.Clone(false);

                // Samples holds column boundary positions; a cell runs from Samples[Column] to
                // Samples[Column + ColSpan], and tableXEnd starts as that width. For example,
                // boundaries 0, 100 and 250 with a cell at column 0 spanning 2 give a start of 0
                // and a width of 250.
                double tableXStart = context.Table.TableLayoutContentData.Samples[element.Cell.Column];
                double tableXEnd = context.Table.TableLayoutContentData.Samples[element.Cell.Column + element.Cell.ColSpan] - tableXStart;

                // With separate borders the cell moves in by half the horizontal spacing and loses
                // the full spacing from its width. The first column also moves in by a further
                // half spacing and by the table's left border. The cell's own left border comes
                // from its first column, and its right border from its last covered column. For
                // example, at column 1 with spacing 4 and no borders: start 100 + 2 = 102, width
                // 150 - 4 = 146.
                if (context.Table.Rows[element.Cell.Row + partStart].SeparateBorders)
                {
                    double borderWidth = context.Table.Rows[(element.Cell.Row + partStart)].HorizontalSpacing;
                    tableXStart += borderWidth/2;
                    tableXEnd -= borderWidth;

                    if (element.Cell.Column == 0)
                    {
                        tableXStart += borderWidth/2;
                        tableXEnd -= borderWidth/2;

                        Border lBorders = context.Table.TableBorders[Edge.Left];
                        if (lBorders != null)
                        {
                            tableXStart += lBorders.Length;
                            tableXEnd -= lBorders.Length;
                        }
                    }

                    if (context.Table.CellBorders[element.Cell.Row + partStart, element.Cell.Column] != null)
                    {
                        Border lBorders = context.Table.CellBorders[element.Cell.Row + partStart, element.Cell.Column].Style[Edge.Left];
                        tableXStart += lBorders.Length;
                        tableXEnd -= lBorders.Length;
                    }

                    if (context.Table.CellBorders[element.Cell.Row + partStart, element.Cell.Column + element.Cell.ColSpan - 1] != null)
                    {
                        Border lBorders = context.Table.CellBorders[element.Cell.Row + partStart, element.Cell.Column + element.Cell.ColSpan - 1].Style[Edge.Right];
                        tableXEnd -= lBorders.Length;
                    }
                }
                else
                {
                    // When borders are collapsed, Forward holds the border at each column
                    // boundary, indexed up to Column + ColSpan (one past the cell's last column).
                    // The table-edge border at column 0 is taken in full; inner borders are shared
                    // with the neighbour, so only half is taken.
                    Border leftBorders = context.Table.TableLayoutContentData.Forward[element.Cell.Row + partStart, element.Cell.Column].First;
                    if (leftBorders != null)
                    {
                        tableXStart += (element.Cell.Column == 0 ? leftBorders.Length : leftBorders.Length/2);
                        tableXEnd -= (element.Cell.Column == 0 ? leftBorders.Length : leftBorders.Length/2);
                    }

                    Border rightBorders = context.Table.TableLayoutContentData.Forward[element.Cell.Row + partStart, element.Cell.Column + element.Cell.ColSpan].First;
                    if (rightBorders != null)
                    {
                        tableXEnd -= rightBorders.Length/2;
                    }
                }

                // leftRun is cloned before it is changed, so the edits stay off any run object the
                // clone may still share with processContext. The other two runs start as copies of
                // the narrowed run.
                processContext2.leftRun = processContext2.leftRun.Clone();
                processContext2.leftRun[Span.Start] -= tableXStart;
                processContext2.leftRun[Span.End] = tableXEnd - processContext2.leftRun[Span.Start];
                processContext2.rightRun = processContext2.leftRun.Clone();
                processContext2.currentRun = processContext2.leftRun.Clone();
                // A stage of infinite height lets the cell's content take whatever height it
                // needs.
                processContext2.Kind = new StageStack(Double.PositiveInfinity, false);

                Position beginElementDecor = element.Position2;
                Position endElementDecor = element.OverlapPosition;

                double verticalBordersLeftLength;
                double verticalBordersRightLength;
                // In Fixed mode the vertical insets come from the row Stops, plus half the spacing
                // where borders are separate. Otherwise they come from half the spacing plus the
                // cell's Top and Bottom borders, or from half of the collapsed borders in
                // Backward. Backward is also read at row + 1, so it needs one more row than the
                // part.
                if (context.Table.WidthMode == TableContent.LayoutMode.Fixed)
                {
                    double tableYStart = context.Table.TableLayoutContentData.Stops[element.Cell.Row + partStart].First;
                    if (context.Table.Rows[element.Cell.Row + partStart].SeparateBorders)
                        tableYStart += context.Table.Rows[element.Cell.Row + partStart].VerticalSpacing/2;

                    double tableYEnd;
                    if (context.Table.Rows[element.Cell.Row + element.Cell.RowSpan - 1 + partStart].SeparateBorders)
                        tableYEnd = context.Table.Rows[element.Cell.Row + partStart + element.Cell.RowSpan - 1].VerticalSpacing/2 +
                                    context.Table.TableLayoutContentData.Stops[element.Cell.Row + partStart + element.Cell.RowSpan - 1].Second;
                    else
                        tableYEnd = 0;

                    verticalBordersLeftLength = tableYStart;
                    verticalBordersRightLength = tableYEnd;
                }
                else
                {
                    if (context.Table.Rows[element.Cell.Row + partStart].SeparateBorders)
                    {
                        double borderElementWidth = context.Table.Rows[(element.Cell.Row + partStart)].VerticalSpacing;
                        verticalBordersLeftLength = borderElementWidth/2;

                        TableContent.CellBorder topBorders = context.Table.CellBorders[element.Cell.Row + partStart, element.Cell.Column];
                        if (topBorders != null)
                        {
                            verticalBordersLeftLength += topBorders.Style[Edge.Top].Length;
                        }

                        verticalBordersRightLength = borderElementWidth/2;

                        TableContent.CellBorder bottomBorders = context.Table.CellBorders[element.Cell.Row + partStart, element.Cell.Column];
                        if (bottomBorders != null)
                        {
                            verticalBordersRightLength += bottomBorders.Style[Edge.Bottom].Length;
                        }
                    }
                    else
                    {
                        if (context.Table.TableLayoutContentData.Backward[element.Cell.Row + partStart, element.Cell.Column] != null)
                        {
                            Border topBorders = context.Table.TableLayoutContentData.Backward[element.Cell.Row + partStart, element.Cell.Column].First;
                            verticalBordersLeftLength = topBorders.Length/2;
                        }
                        else
                        {
                            verticalBordersLeftLength = 0;
                        }

                        if (context.Table.TableLayoutContentData.Backward[element.Cell.Row + partStart + 1, element.Cell.Column] != null)
                        {
                            Border bottomBorders = context.Table.TableLayoutContentData.Backward[element.Cell.Row + partStart + 1, element.Cell.Column].First;
                            verticalBordersRightLength = bottomBorders.Length/2;
                        }
                        else
                        {
                            verticalBordersRightLength = 0;
                        }
                    }
                }
                
                // The insets are taken off only while Resolve builds the cell and are put back
                // before ArrangeBlock. The order matters: Resolve sees the inner box, and the
                // arrange step sees the full one.
                processContext2.currentRun[Span.After] -= verticalBordersRightLength;
                processContext2.currentRun[Span.Before] -= verticalBordersLeftLength;

                CellLayout element2 = beginElementDecor.Resolve(this, processContext2);
                // The cell's own stage stack is stored under Constraint so the cell layout can
                // reach it later.
                element2.SetData<StageStack>(CellProperty.Constraint, processContext2.Kind);
                
                processContext2.currentRun[Span.After] += verticalBordersRightLength;
                processContext2.currentRun[Span.Before] += verticalBordersLeftLength;

                element2.ArrangeBlock(processContext2, beginElementDecor, endElementDecor);
                processContext2.Kind.Trim(0);

                // A cell sharing its parent's Span object whose After extent is still NaN gets it
                // from the root stage's extent length minus its Before extent.
                if (ReferenceEquals(element2.Span, element2.Parent.Span) &&
                    Double.IsNaN(element2.Extents[element2.Span.After]))
                {
                    element2.Extents[element2.Span.After] = processContext2.Kind.RootStage.Extent[false, false].GetLength() -
                                                            element2.Extents[element2.Span.Before];
                }

                double partHeight;
                // partHeight is -1 when no child edge is available or the cell's VerticalAlign is not 0.
                if (element.Cell.VerticalAlign == 0)
                {
                    partHeight = element2.GetChildEdge(Span.Before);
                    if (Double.IsNaN(partHeight))
                        partHeight = -1;
                }
                else
                {
                    partHeight = -1;
                }

                // A cell is stored at its first row and, when it spans rows, also at its last. The
                // height loop below only handles a cell at its last row.
                partialElements[element.Cell.Row, element.Cell.Column] = new GridCell<CellPlacement2>(
                    element.Cell.Row, element.Cell.Column, element.Cell.RowSpan, element.Cell.ColSpan, new CellPlacement2(processContext2, element2));
                if (element.Cell.RowSpan > 1)
                {
                    partialElements[(element.Cell.Row + element.Cell.RowSpan - 1), element.Cell.Column] =
                        partialElements[element.Cell.Row, element.Cell.Column];
                }

                // partHeight is kept as the grid cell's Weight and read back as borderHeight
                // below, so a cell stored with -1 lowers its own height by 1.
                partSizes[element.Cell.Row, element.Cell.Column] = new GridCell<CellLayout>(
                    element.Cell.Row, element.Cell.Column, element.Cell.RowSpan, element.Cell.ColSpan, element2, partHeight);
            }

            // tableHeight starts with half the spacing and half the table's Top border when the
            // edge row has separate borders. The header uses row 0, and the footer uses row
            // SelectedIndex - 1.
            double tableHeight = 0;
            switch (partType)
            {
            case ContentLayout.Head:
                if (context.Table.Rows[0].SeparateBorders)
                {                    
                    tableHeight += context.Table.Rows[0].VerticalSpacing/2;
                    if (context.Table.TableBorders[Edge.Top] != null)
                    {
                        tableHeight += (context.Table.TableBorders[Edge.Top].Length/2);
                    }
                }
                break;
            case ContentLayout.Foot:
                if (context.Table.Rows[context.Table.TableLayoutContentData.SelectedIndex - 1].SeparateBorders)
                {
                    tableHeight += context.Table.Rows[context.Table.TableLayoutContentData.SelectedIndex - 1].VerticalSpacing/2;
                    if (context.Table.TableBorders[Edge.Top] != null)
                    {
                        tableHeight += context.Table.TableBorders[Edge.Top].Length/2;
                    }
                }
                break;
            }

            // Row heights are built top to bottom. Each row's height is the tallest cell ending
            // there: the cell's Height plus Weight plus (BaseValues minus EmptyValues) along
            // Before.
            for (int row = 0; row < partialElements.RowCount; row++)
            {
                double partRowHeight = 0;
                for (int col = 0; col < partialElements.Columns; col++)
                {
                    GridCell<CellPlacement2> current = partialElements[row, col];
                    if (current == null || current.Row + current.RowSpan - 1 != row)
                        continue;

                    double borderHeight = partSizes[current.Row, current.Column].Weight;

                    double currentHeight;

                    if (current.RowSpan == 1)
                    {
                        currentHeight = current.Item.Height +
                            borderHeight +
                            partSizes[current.Row, col].Item.Extents.BaseValues.GetSize(Span.Before) -
                            partSizes[current.Row, col].Item.Extents.EmptyValues.GetSize(Span.Before);
                    }
                    else
                    {
                        currentHeight = current.Item.Height +
                            borderHeight +
                            partSizes[current.Row, col].Item.Extents.BaseValues.GetSize(Span.Before) -
                            partSizes[current.Row, col].Item.Extents.EmptyValues.GetSize(Span.Before);
                        // A spanning cell subtracts the heights of the rows it covers that were
                        // added earlier. For example, a cell 80 high spanning two rows under a row
                        // of 30 needs 50 in its last row.
                        for (int i = 0; i < (current.RowSpan - 1); i++)
                        {
                            currentHeight -= partSizes.GetHeight(current.Row + i);
                        }
                        partRowHeight = Math.Max(partRowHeight, currentHeight);
                    }

                    partRowHeight = Math.Max(currentHeight, partRowHeight);
                }

                // Appended in row order. A row where no cell ends gets height 0, and GetHeight for
                // a later span's rows depends on this order.
                partSizes.AddHeight(partRowHeight);
            }

            // The sum, including the border allowance, is what Arrange stores in Extent or Pivot.
            for (int row = 0; row < partSizes.HeightCount; row++)
            {
                tableHeight += partSizes.GetHeight(row);
            }

            return tableHeight;
        }

        #endregion

        /// <summary>
        /// Empty here; subclasses may override it to receive the four bounds.
        /// </summary>
        protected virtual void SetBounds(double bLeft, double rRight, double tTop, double bBottom)
        {
        }

        /// <summary>
        /// Hooks the border, padding and margin collections report a value they cannot use to (the
        /// box layout's AttributeNode has the same empty pair).
        /// </summary>
        public void HandleAttributeBegin(Dalronia.Xml.IAttribute attribute, Dalronia.Xml.AttributeFactory name, Dalronia.Xml.IXmlNode node)
        {
        }

        public void HandleAttributeEnd(Dalronia.Xml.IAttribute attribute, Dalronia.Xml.AttributeFactory name, Dalronia.Xml.IXmlNode node)
        {
        }

        /// <summary>
        /// The nearest ancestor a relative margin, padding, border, indent or position is taken
        /// of: block-level, not a page-level inline area and with a source node, or else the first
        /// wrapper or page group (the twin of AttributeNode.FindNearestBlock).
        /// </summary>
        protected CellLayout FindNearestBlock()
        {
            CellLayout i = this.Parent;
            // The search starts at Parent, never at this cell. It passes over ancestors that are
            // not block-level, are page-typed, or have no source node, but it stops at a Wrapper
            // or PageGroup even then. It returns null when the chain runs out, and the callers
            // then return NaN.
            while (i != null && ((!i.Definition.IsBlock || i.Definition.Type == ElementKind.Page || i.Content2.SourceNode == null) && (i.Definition.Kind != ElementKind.Wrapper && i.Definition.Kind != ElementKind.PageGroup)))
            {
                i = i.Parent;
            }
            return i;
        }

        private CssAttributeKind DecodeKind(object state, out SideFlags sides)
        {
            sides = SideFlags.None;
            // Anything other than a boxed int decodes as Unknown with no sides set.
            if (state == null || !(state is int))
            {
                return CssAttributeKind.Unknown;
            }

            // The low byte of the packed int carries the side flags, bits 8 to 27 the attribute
            // kind.
            sides = (SideFlags)((int)state & 0xff);
            // For example, a state of 0x00000305 gives sides 0x05 and kind 0x300.
            return (CssAttributeKind)((int)state & 0x0FFFFF00);
        }

        #region IAttributeEvaluator Members

        /// <summary>
        /// The factor from one unit to another for the lengths read on this cell: pixels by the
        /// configured resolution, em by the content's font size, a percentage of the base the
        /// packed state names (the twin of AttributeNode.GetScaledValue).
        /// </summary>
        public double GetScaledValue(AttributeKind from, AttributeKind to, object state)
        {
            if (to == AttributeKind.Absolute2)
            {
                switch (from)
                {
                    case AttributeKind.Absolute3:
                        // Device pixels to points: at 96 pixels per inch the factor is 0.75.
                        return 72d / this.style.Configuration.PixelsPerInch;

                    case AttributeKind.Em:
                        return this.OwningContent.Width;

                    case AttributeKind.Relative2:
                        // A double state is the percentage itself, so 50 gives a factor of 0.5.
                        if (state is double)
                        {
                            return ((double)state) / 100;
                        }
                        SideFlags sides;
                        CssAttributeKind kind = this.DecodeKind(state, out sides);
                        // Otherwise the percentage is taken of a length of the containing box;
                        // NaN when no base can be found.
                        return this.ResolveLengthValue(kind, sides) / 100;
                }
            }
            // All other unit pairs, including any target other than Absolute2, fall through to the
            // shared factor table.
            return Dalronia.Xml.UnitMath.GetFactor(from, to);
        }

        /// <summary>
        /// Picks the base length a percentage of the given kind is taken of. It returns NaN for
        /// kinds not listed, and when the needed alignment or block ancestor is missing.
        /// </summary>
        internal virtual double ResolveLengthValue(CssAttributeKind kind, SideFlags sides)
        {
            switch (kind)
            {
                case CssAttributeKind.FontSize:
                case CssAttributeKind.LineHeight:
                    // Font size and line height take the optimum of the alignment's source data.
                    Alignment alignment = this.Align;
                    if (alignment != null)
                    {
                        return alignment.Source.Data.Optimum;
                    }
                    break;

                case CssAttributeKind.ParentSize:
                    // No null check: Parent must be set for ParentSize percentages.
                    return this.Parent.Extents.ContentValues.GetSize(this.Span.End);

                case CssAttributeKind.Margin:
                case CssAttributeKind.Padding:
                case CssAttributeKind.Border:
                    CellLayout block = this.FindNearestBlock();
                    if (block != null)
                    {
                        // Margins, padding and borders are measured against the nearest block's
                        // content size along that block's own End side.
                        return block.Extents.ContentValues.GetSize(block.Span.End);
                    }
                    break;

                case CssAttributeKind.Indent:
                case CssAttributeKind.Offset:
                case CssAttributeKind.Extent:
                case CssAttributeKind.Position:
                    CellLayout container = this.FindNearestBlock();
                    if (container != null)
                    {
                        // Indents and positions measure the block along the side the packed
                        // state names, not along its end edge.
                        return container.Extents.ContentValues.GetSize((Side)sides);
                    }
                    break;
            }
            return double.NaN;
        }

        /// <summary>
        /// The state is ignored and null is passed for the last two arguments, so this conversion
        /// does not depend on the cell.
        /// </summary>
        public double GetOperandValue(AttributeKind from, AttributeKind to, Dalronia.Xml.Attributes.FillRule mode, out AttributeKind result, object state)
        {
            return Dalronia.Xml.UnitMath.Convert(from, to, mode, out result, null, null);
        }

        /// <summary>
        /// Makes no choice here; it returns null unless a subclass overrides it.
        /// </summary>
        public virtual Dalronia.Xml.IAttribute SelectAttribute(Dalronia.Xml.IAttribute[] attributes, Dalronia.Tag tag, object state)
        {
            return null;
        }
        #endregion
    }
}
