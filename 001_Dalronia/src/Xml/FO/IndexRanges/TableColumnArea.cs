/*
 * Lays out a table whose column widths and collapsed borders are worked out by the nested
 * WidthDistributor grid. The static Create picks TableLayout, TableColumnArea or
 * CollapsedBorderTable from the element's table format attribute. DistributeWidths gives each
 * column one Slot, seeded from minimum and maximum content widths. It then applies widths given on
 * origin cells and on single-span column specs, and writes each column's size into columnOffsets
 * and the leftover into remainingWidth. When row groups exist, Resolve calls
 * NormalizeBorderStyles, makes neighbouring borders agree from the table down to cells by keeping
 * the one IsAtLeast favours, and ends with OnResolved, which doubles outer border lengths and
 * calls UpdateRowBoundaries.
 */
using AreaKindType = Dalronia.Xml.PropertyName;
using FormatState = Dalronia.Xml.FO.Flow.Iterators.LayoutState;
using Area = Dalronia.Xml.FO.Flow.Iterators.AlignmentContext;
using System;
using System.Collections;
using Dalronia.Xml.FO.Formatting;
using Dalronia.Xml.FO.Formatting.Elements;
using Dalronia.Xml.FO.Core.PageMasters;
using Dalronia.Xml.FO.Core.Formatting.Backgrounds;
using Dalronia.Xml.FO.Borders;
using Dalronia.Core;

namespace Dalronia.Xml.FO.IndexRanges {
    using AreaKind = Dalronia.Xml.FO.Formatting.AreaClasses;
    /// <summary>
    /// Table area that adds no outer spacing, derives its two spacing values from half the border
    /// separations, and draws row borders after the base cell borders.
    /// </summary>
    internal class TableColumnArea : TableLayout {
        #region -- Constructors --

        /// <summary>
        /// Protected constructor that takes the element first and the parent last, and forwards all
        /// three arguments unchanged to the matching base constructor.
        /// </summary>
        protected TableColumnArea(
            FoElement element, 
            FoDocumentRenderer renderer,
            Area parent)
            : base(element, renderer, parent) { }

        /// <summary>
        /// Public constructor with the parent first; Create uses this argument order and passes the
        /// layout state's State as the renderer.
        /// </summary>
        public TableColumnArea(
            Area parent,
            FoElement element, 
            FoDocumentRenderer renderer)
            : base(parent, element, renderer) { }

        #endregion

        #region -- Static methods --

        /// <summary>
        /// Creates instance of some subclass of FOTable
        /// </summary>
        public static Area Create(
            FoElement element, 
            Area parent, 
            FormatState state) {
                // Chooses the area class from the Type of the table format attribute: 1 gives a
                // plain TableLayout, 2 this class, 3 a CollapsedBorderTable; any other value
                // returns null, so callers must handle a missing area.
                switch (element[XslFoSchema.TableFormatAttribute].Type) {
                    case 1:
                        return new TableLayout(parent, element, state.State);

                    case 2:
                        return new TableColumnArea(parent, element, state.State);

                    case 3:
                        return new CollapsedBorderTable(parent, element, state.State);

                    default:
                        return null;

                }
            }

        #endregion

        #region -- Protected methods --

        /// <summary>
        /// The area has no outer spacing box; BoxSpacing.None is returned in place of a computed
        /// one.
        /// </summary>
        protected override BoxSpacing CreateOuterArea() {
            return BoxSpacing.None;
        }

        /// <summary>
        /// Both fields get half of a border separation: halfSpacing from the block-direction value
        /// and fullSpacing from the inline one. With an inline separation of 6, fullSpacing is 3,
        /// and DistributeWidths later adds 2 × 3 = 6 to each column in its writingMode 3 branch.
        /// </summary>
        protected override void ComputeHalfSpacing() {
            halfSpacing = (TableBox.BorderSeparationBlock / 2d);
            fullSpacing = (TableBox.BorderSeparationInline / 2d);
        }

        #endregion

        #region -- Public methods --

        /// <summary>
        /// The base cell border is drawn first, and the renderer then draws this table's row
        /// borders after it.
        /// </summary>
        public override void DrawCellBorder(BorderRenderer renderer, Point2D origin) {
            base.DrawCellBorder(renderer, origin);

            renderer.DrawRowBorders(this); 
        }

        #endregion

        #region Properties

        /// <summary>
        /// Reports the area kind as a table, whatever the subclass.
        /// </summary>
        public override AreaKindType Display {
            get {
                return AreaKind.Table;
            }
        }

        #endregion

        #region TableRowSystemPart

        /// <summary>
        /// Grid for TableColumnArea that sizes columns in DistributeWidths, resolves collapsed
        /// borders in Resolve, and builds ColumnCell instances for its cells.
        /// </summary>
        public class WidthDistributor : TableLayout.TableGrid {
            /// <summary>
            /// Style value that NormalizeBorderStyles looks for on zero-length, fully opaque outer
            /// borders.
            /// </summary>
            private const int NoneBorderStyle = 7;
            /// <summary>
            /// Style value that NormalizeBorderStyles writes in place of NoneBorderStyle on those
            /// outer borders.
            /// </summary>
            private const int HiddenBorderStyle = 9;

            public WidthDistributor(TableLayout table)
                :base(table) {
                }

            /// <summary>
            /// Sizes each column and writes the result into columnOffsets, with the unused width
            /// left in remainingWidth. In auto layout the Maximum and Minimum phases return early
            /// with natural or minimum widths. Otherwise proportional shares and natural widths are
            /// fitted into the available width. The method casts table to TableColumnArea and
            /// relies on its BuildSpanTable, ResolveColumnWidths and FullSpacing.
            /// </summary>
            protected override void DistributeWidths(
                FormatState state,
                double[] widths, 
                bool autoLayout, 
                TableLayout.LayoutPhase phase) {
                    // Get specific width if it set for block
                    if (Math.Abs(remainingWidth) < 0.01) {
                        // When no width is known yet (under 0.01 either side of zero), a leading
                        // ExpandableSpan in the state supplies the width through ComputeOffset.
                        if (state.Leading is ExpandableSpan span) {
                            remainingWidth = span.ComputeOffset();
                        }
                    }

                    // Keeps the width before the column minimums are subtracted from
                    // remainingWidth further down; the final passes use this copy as their target
                    // width.
                    var availableWidth = remainingWidth;

                    double[] minimumWidths, maximumWidths;
                    TableColumnArea table = this.table as TableColumnArea;
                    // One Slot per column, each starting at zero length, unlocked and without a
                    // fixed length.
                    TableColumnArea.SlotGroup slots = new TableColumnArea.SlotGroup(columnCount);

                    // The span table and the width scope are built once and shared by both
                    // ResolveColumnWidths calls below.
                    System.Collections.IDictionary spanTable = table.BuildSpanTable();
                    FormatState widthState = CreateWidthScope(state);

                    // Create cellPositions
                    ArrayList list = new System.Collections.ArrayList();
                    // Builds a list holding one 0.0 per column; the same list object goes to both
                    // ResolveColumnWidths calls.
                    for (int column = 0; column < columnCount; column++) {
                        list.Add(0.0);
                    }
                    // Fills minimumWidths, one entry per column, using the minimum cell width
                    // measure.
                    table.ResolveColumnWidths(
                        widthState,
                        out minimumWidths,
                        spanTable,
                        list,
                        TableLayout.MinimumCellWidth);
                    // Fills maximumWidths the same way with the maximum cell width measure; these
                    // become natural widths for cells that give no width.
                    table.ResolveColumnWidths(
                        widthState,
                        out maximumWidths,
                        spanTable,
                        list,
                        TableLayout.MaximumCellWidth);

                    // When writingMode is 3, each column's minimum and maximum grows by twice
                    // FullSpacing. With FullSpacing 3, a column whose minimum is 40 gets 46.
                    if (writingMode == 3) {
                        for (int column = 0; column < minimumWidths.Length; column++) {
                            minimumWidths[column] += table.FullSpacing * 2;
                            maximumWidths[column] += table.FullSpacing * 2;
                        }
                    }

                    // Init row's minWidth's column
                    for (int column = 0; column < columnCount; column++) {
                        // Each slot's floor is the content minimum; Length stays zero until cell
                        // or column widths raise it.
                        slots.Slots[column].MinLength = minimumWidths[column];
                    }

                    // Take the widths given on the cells into account
                    for (int rowIndex = 0; rowIndex < RowCount; rowIndex++) {
                        // Walks every stored row of the grid, and each position in it, to apply
                        // widths given on cells.
                        var row = gridRows[rowIndex];
                        for (int column = 0; column < row.Count; column++) {
                            var cell = row[column];
                            // Empty positions and positions covered by a span from another cell
                            // are skipped, so a spanning cell is handled once, at its origin
                            // column.
                            if (cell == null || !cell.IsOrigin) {
                                continue;
                            }

                            var isProportional = false;
                            // The cell's inline-progression dimension is NaN when none is given;
                            // isProportional reports whether the value is a share rather than an
                            // absolute length.
                            double width = cell.Owner.Properties.ResolveInlineProgressionDimension(ref isProportional);

                            if (!double.IsNaN(width)) {
                                // A proportional width marks the slot with HasFixedLength and
                                // stores the share in Length; a second proportional cell in the
                                // same column keeps the larger share, so 0.2 then 0.3 leaves 0.3.
                                if (isProportional) {
                                    if (slots.Slots[column].HasFixedLength) {
                                        slots.Slots[column].Length =
                                            Math.Max(slots.Slots[column].Length, width);
                                    }
                                    else {
                                        slots.Slots[column].Length = width;
                                        slots.Slots[column].HasFixedLength = true;
                                    }
                                }
                                else if (!slots.Slots[column].HasFixedLength) {
                                    // Distribute widths
                                    if (cell.ColumnSpanValue == 1) {
                                        // A single-column absolute width only ever raises the
                                        // slot, so cells of 80 and 120 in one column leave Length
                                        // at 120.
                                        slots.Slots[column].Length =
                                            Math.Max(slots.Slots[column].Length, width);
                                    }
                                    else {
                                        // First step - Calculate
                                        int freeCount = 0;
                                        // First pass for a spanning cell: subtracts the current
                                        // lengths of the spanned columns from the cell width and
                                        // counts the unlocked ones. A 100-wide cell over slots of
                                        // 30 and 20 leaves width 50 with freeCount 2.
                                        for (int offset = 0;
                                                offset < cell.ColumnSpanValue && offset < columnCount;
                                                offset++) {
                                            width -= slots.Slots[column + offset].Length;
                                            if (!slots.Slots[column + offset].IsLocked) {
                                                freeCount++;
                                            }
                                        }

                                        if (width > 0) {
                                            if (freeCount > 0) {
                                                for (int offset = 0;
                                                        offset < cell.ColumnSpanValue && offset < columnCount;
                                                        offset++) {
                                                    var slot = slots.Slots[column + offset];
                                                    // An unlocked slot whose even share would fall below
                                                    // its minimum is pinned at that minimum, locked and
                                                    // taken out of the pool. Continuing the example, a
                                                    // share of 25 against a minimum of 30 sets that slot
                                                    // to 30 and leaves width 20 with freeCount 1.
                                                    if (!slot.IsLocked &&
                                                        width > 0 &&
                                                        freeCount > 0 &&
                                                        width / freeCount < slot.MinLength) {
                                                        slot.Length = slot.MinLength;
                                                        slot.IsLocked = true;
                                                        width -= slot.MinLength;
                                                        freeCount--;
                                                    }
                                                }

                                                // Second step - Distribution
                                                if (width > 0 && freeCount > 0) {
                                                    // Second pass: what remains is split evenly over the
                                                    // slots still unlocked, and each of them is locked.
                                                    // In the example, the last free slot gains 20.
                                                    for (int offset = 0;
                                                            offset < cell.ColumnSpanValue && offset < columnCount;
                                                            offset++) {
                                                        var slot = slots.Slots[column + offset];
                                                        if (!slot.IsLocked) {
                                                            slot.Length += width / freeCount;
                                                            slot.IsLocked = true;
                                                        }
                                                    }
                                                }
                                            }
                                            else {
                                                // When every spanned slot is already locked, the
                                                // excess is split evenly over all spanned columns by
                                                // the span count, so 50 over two columns adds 25 to
                                                // each.
                                                for (int offset = 0;
                                                        offset < cell.ColumnSpanValue && offset < columnCount;
                                                        offset++) {
                                                    slots.Slots[column + offset].Length +=
                                                        width / cell.ColumnSpanValue;
                                                }
                                            }
                                        }
                                    }
                                }

                                // The origin column is locked after any explicit width. Later
                                // cells without a width then skip it, because the branch below
                                // only runs for unlocked columns.
                                slots.Slots[column].IsLocked = true;
                            }
                            else if (!slots.Slots[column].IsLocked) {
                                // A cell with no width in an unlocked single column raises the
                                // slot to that column's maximum content width.
                                if (cell.ColumnSpanValue == 1) {
                                    if (maximumWidths[column] > slots.Slots[column].Length) {
                                        slots.Slots[column].Length = maximumWidths[column];
                                    }
                                }
                                else {
                                    // First step - Calculate
                                    int freeCount = 0;

                                    width = (column + cell.ColumnSpanValue) < maximumWidths.Length
                                                ? maximumWidths[column + cell.ColumnSpanValue]
                                                : maximumWidths[maximumWidths.Length - 1];
                                    // For a spanning cell without a width, the spanned lengths are
                                    // subtracted from the width picked above and the unlocked
                                    // slots are counted, as in the explicit-width path.
                                    for (int offset = 0;
                                            offset < cell.ColumnSpanValue && offset < columnCount;
                                            offset++) {
                                        width -= slots.Slots[column + offset].Length;
                                        if (!slots.Slots[column + offset].IsLocked) {
                                            freeCount++;
                                        }
                                    }

                                    if (width > 0) {
                                        // The excess goes evenly to unlocked slots, but unlike the
                                        // explicit-width path it leaves them unlocked, so later
                                        // cells can still raise them.
                                        if (freeCount > 0) {
                                            for (int offset = 0;
                                                    offset < cell.ColumnSpanValue && offset < columnCount;
                                                    offset++) {
                                                if (!slots.Slots[column + offset].IsLocked) {
                                                    slots.Slots[column + offset].Length += width / freeCount;
                                                }
                                            }
                                        }
                                        else {
                                            // With no unlocked slot, the excess is split evenly
                                            // over every spanned column by the span count.
                                            for (int offset = 0;
                                                    offset < cell.ColumnSpanValue && offset < columnCount;
                                                    offset++) {
                                                slots.Slots[column + offset].Length +=
                                                    width / cell.ColumnSpanValue;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // Take the widths given on the columns into account
                    if (spanRows != null) {
                        // Column specs are applied after the cells, so their widths can override
                        // or raise what the cells set. Only specs covering exactly one column are
                        // used.
                        for (int column = 0; 
                                column < spanRows.Count && 
                                column < columnCount; column++) {

                            var spec = spanRows[column] as TableLayout.TableGrid.GridColumnSpec;
                            if (spec != null && spec.SpanCount == 1) {
                                var isProportional = false;
                                // The spec's width comes from ResolveSpaceBeforeLength; NaN means
                                // no width, and isProportional marks a share.
                                double width = spec.Owner.Properties.ResolveSpaceBeforeLength(
                                        ref isProportional);

                                if (!double.IsNaN(width)) {
                                    var slot = slots.Slots[column];
                                    // An absolute column width replaces the length of an unlocked
                                    // slot when it is positive. A locked slot, or a zero or
                                    // negative width, only lets it raise the slot through
                                    // Math.Max. Proportional slots ignore absolute column widths.
                                    if (!isProportional && !slot.HasFixedLength) {
                                        if (!slot.IsLocked && width > 0) {
                                            slot.Length = width;
                                        }
                                        else {
                                            slot.Length = Math.Max(slot.Length, width);
                                        }
                                    }
                                    else if (isProportional) {
                                        // A proportional column width follows the same rule as
                                        // proportional cell widths: the first one sets the share
                                        // and HasFixedLength, later ones keep the larger share.
                                        if (slot.HasFixedLength) {
                                            slot.Length = Math.Max(slot.Length, width);
                                        }
                                        else {
                                            slot.Length = width;
                                            slot.HasFixedLength = true;
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // Calculate min width
                    double minimumTotal = 0;
                    // Adds up the column minimums; remainingWidth then holds the width left over
                    // once every column has its minimum.
                    for (int column = 0; column < columnCount; column++) {
                        minimumTotal += slots.Slots[column].MinLength;
                    }

                    remainingWidth = remainingWidth - minimumTotal;
                    // A residue under 0.0001 either side of zero is snapped to zero, so rounding
                    // noise is not taken for overflow by the negative check below.
                    if (Math.Abs(remainingWidth) < 0.0001) {
                        remainingWidth = 0;
                    }

                    if (autoLayout &&
                        phase == TableLayout.LayoutPhase.Maximum) {
                        // The Maximum phase of auto layout reports each column's Length as its
                        // width and an unbounded remaining width, and skips every fitting step.
                        remainingWidth = double.PositiveInfinity;
                        for (int column = 0; column < columnCount; column++) {
                            columnOffsets[column] = slots.Slots[column].Length;
                        }

                        return;
                    }

                    if (autoLayout &&
                        phase == TableLayout.LayoutPhase.Minimum) {
                        // The Minimum phase of auto layout reports each column's minimum and no
                        // remaining width.
                        remainingWidth = 0d;
                        for (int column = 0; column < columnCount; column++) {
                            columnOffsets[column] = slots.Slots[column].MinLength;
                        }

                        return;
                    }

                    // When the minimums alone exceed the available width, every column is set to
                    // its minimum and the negative remainingWidth is left for the caller.
                    if (remainingWidth < 0d) {
                        for (int column = 0; column < slots.Slots.Length; column++) {
                            columnOffsets[column] = slots.Slots[column].MinLength;
                        }

                        return;
                    }

                    // proportionTotal sums the shares, minimumSum the minimums of columns sized by
                    // natural width, and naturalTotal their natural lengths. All later changes go
                    // to working, a clone, so slots keeps the original values.
                    var proportionTotal = 0d;
                    var minimumSum = 0d;
                    var naturalTotal = 0d;
                    var working = slots.CloneSlots();
                    for (int column = 0; column < working.Length; column++) {
                        if (working[column].HasFixedLength) {
                            // Shares are capped so their running sum stops at 1. With shares 0.6
                            // then 0.7, the second is cut to 0.4 in working. Any later
                            // proportional column turns into a minimum-width column. The running
                            // total adds the uncut share from slots, so here it reaches 1.3.
                            if (proportionTotal < 1 &&
                                proportionTotal + working[column].Length >= 1) {
                                working[column].Length -= proportionTotal + working[column].Length - 1;
                            }
                            else if (proportionTotal >= 1) {
                                working[column].Length = working[column].MinLength;
                                working[column].HasFixedLength = false;
                                columnOffsets[column] = working[column].MinLength;
                                minimumSum += working[column].MinLength;
                            }

                            proportionTotal += slots.Slots[column].Length;
                        }
                        else {
                            // A column without a share starts at its minimum, and its minimum and
                            // natural length join the totals.
                            columnOffsets[column] = working[column].MinLength;
                            minimumSum += working[column].MinLength;
                            naturalTotal += working[column].Length;
                        }
                    }

                    // Check input
                    if (minimumSum == 0d && 
                        proportionTotal == 0d && 
                        naturalTotal == 0d) {
                        // When all three totals are zero there is nothing to share out, and the
                        // offsets stay as the loop above set them.
                        return;
                    }

                    // Finaly calculate
                    var targetWidth = availableWidth;
                    // As at the start, a near-zero target falls back to the leading
                    // ExpandableSpan's offset.
                    if (Math.Abs(targetWidth) < 0.01) {
                        if (state.Leading is ExpandableSpan leadingSpan) {
                            targetWidth = leadingSpan.ComputeOffset();
                        }
                    }

                    // Shares that add up to 1 or more take the target minus the minimum-width
                    // columns. With target 500 and minimumSum 100, a column with share 0.4 gets
                    // 400 × 0.4 = 160, unless that falls below its own minimum.
                    if (proportionTotal >= 1) {
                        proportionTotal = 1;
                        remainingWidth = targetWidth - minimumSum;
                        var adjusted = false;
                        for (int column = 0; column < working.Length; column++) {
                            if (working[column].HasFixedLength) {
                                if (remainingWidth * working[column].Length >= working[column].MinLength) {
                                    columnOffsets[column] = remainingWidth * working[column].Length;
                                }
                                else {
                                    // A proportional column that would drop below its minimum gets
                                    // the minimum instead. That minimum is taken from the width to
                                    // share, and the column's share is removed from
                                    // proportionTotal.
                                    columnOffsets[column] = working[column].MinLength;
                                    remainingWidth -= working[column].MinLength;
                                    working[column].HasFixedLength = false;
                                    adjusted = true;
                                    proportionTotal -= working[column].Length;
                                }
                            }
                        }

                        // After any clamp, the surviving proportional columns are re-scaled over
                        // the reduced width by share / proportionTotal. If nothing was clamped,
                        // the first-pass offsets stand.
                        if (adjusted) {
                            for (int column = 0; column < working.Length; column++) {
                                if (working[column].HasFixedLength) {
                                    columnOffsets[column] =
                                        remainingWidth * working[column].Length / proportionTotal;
                                }
                            }
                            return;
                        }
                    }
                    else {
                        var resolved = false;
                        if (autoLayout) {
                            // In auto layout, scale is the table width at which the columns
                            // without shares get exactly their natural widths: 200 natural with
                            // shares of 0.5 gives 400. Scale is then raised so every proportional
                            // column reaches its minimum; a 0.25 share with minimum 120 needs 480.
                            double scale = naturalTotal / (1 - proportionTotal);
                            for (int column = 0; column < working.Length; column++) {
                                if (working[column].Length > 0 &&
                                    working[column].HasFixedLength &&
                                    working[column].MinLength / working[column].Length > scale) {
                                    scale = working[column].MinLength / working[column].Length;
                                }
                            }

                            // When that width fits the target, proportional columns get share ×
                            // scale and the others their natural Length; remainingWidth becomes
                            // zero and no more fitting is needed.
                            if (scale <= targetWidth) {
                                for (int column = 0; column < working.Length; column++) {
                                    if (working[column].HasFixedLength) {
                                        columnOffsets[column] = working[column].Length * scale;
                                    }
                                    else {
                                        columnOffsets[column] = working[column].Length;
                                    }
                                }

                                resolved = true;
                                remainingWidth = 0;
                            }
                        }

                        if (!resolved) {
                            // Otherwise the target is shared directly. Each proportional column
                            // gets target × share unless that is below its minimum; then it is
                            // clamped to the minimum and handled from then on as a column without
                            // a share, with Length equal to the minimum.
                            remainingWidth = targetWidth;
                            var proportionalWidths = 0d;
                            var minimumWidthSum = 0d;
                            var naturalWidthSum = 0d;
                            var unlockedWidthSum = 0d;
                            var clamped = false;
                            for (int column = 0; column < working.Length; column++) {
                                if (working[column].HasFixedLength) {
                                    if (remainingWidth * working[column].Length >= working[column].MinLength) {
                                        columnOffsets[column] = remainingWidth * working[column].Length;
                                        proportionalWidths += columnOffsets[column];
                                    }
                                    else {
                                        columnOffsets[column] = working[column].MinLength;
                                        working[column].HasFixedLength = false;
                                        proportionTotal -= working[column].Length;
                                        working[column].Length = working[column].MinLength;
                                        clamped = true;
                                        minimumWidthSum += columnOffsets[column];
                                        naturalWidthSum += columnOffsets[column];
                                    }
                                }
                                else {
                                    // Columns without shares start at their minimum. Their natural
                                    // lengths are summed, and separately so are those of unlocked
                                    // columns, for sharing out extra width later.
                                    columnOffsets[column] = working[column].MinLength;
                                    minimumWidthSum += columnOffsets[column];
                                    naturalWidthSum += working[column].Length;
                                    if (!working[column].IsLocked) {
                                        unlockedWidthSum += working[column].Length;
                                    }
                                }
                            }

                            // If a clamp happened and the proportional widths plus all minimums
                            // exceed the target, the remaining shares are re-scaled over the
                            // target minus the minimums. The remaining steps are then skipped.
                            if (clamped) {
                                if (proportionalWidths + minimumWidthSum > remainingWidth) {
                                    remainingWidth = remainingWidth - minimumWidthSum;
                                    if (proportionTotal > 0) {
                                        for (int column = 0; column < working.Length; column++) {
                                            if (working[column].HasFixedLength) {
                                                columnOffsets[column] =
                                                    remainingWidth * working[column].Length / proportionTotal;
                                            }
                                        }
                                    }

                                    resolved = true;
                                }
                                else {
                                    // Otherwise the proportional widths are taken off the target;
                                    // what is left goes to the columns without shares.
                                    remainingWidth = remainingWidth - proportionalWidths;
                                }
                            }
                            else {
                                remainingWidth = remainingWidth - proportionalWidths;
                            }

                            if (!resolved) {
                                // When natural widths do not fit, each column without a share is
                                // placed the same fraction of the way from its minimum to its
                                // natural width. Minimum 50, natural 150, room 100 gives excess
                                // 50, range 100, and a width of 50 + 100 × 0.5 = 100. Clamped
                                // columns have Length equal to MinLength and so stay at their
                                // minimum.
                                if (naturalWidthSum > remainingWidth) {
                                    var excess = remainingWidth - minimumWidthSum;
                                    var range = naturalWidthSum - minimumWidthSum;
                                    // A zero range means every such column is already at its
                                    // natural width, which is its minimum; the offsets from the
                                    // loop above are kept.
                                    if (range > 0) {
                                        for (int column = 0; column < working.Length; column++) {
                                            if (!working[column].HasFixedLength) {
                                                var stretch = working[column].Length - working[column].MinLength;
                                                columnOffsets[column] =
                                                    working[column].MinLength + stretch * excess / range;
                                                remainingWidth -= columnOffsets[column];
                                            }
                                        }
                                    }
                                }
                                else {
                                    // The extra width here is TotalWidth minus the natural total,
                                    // not the remaining width computed above.
                                    var extra = TotalWidth - naturalWidthSum;
                                    for (int column = 0; column < working.Length; column++) {
                                        // With no natural width at all, each column gets a part of
                                        // the extra in proportion to its offset over
                                        // proportionalWidths, and nothing when proportionalWidths
                                        // is zero.
                                        if (naturalWidthSum == 0) {
                                            double share =
                                                proportionalWidths > 0
                                                    ? extra * columnOffsets[column] / proportionalWidths
                                                    : 0;
                                            columnOffsets[column] += share;
                                            remainingWidth -= share;
                                        }
                                        else if (!working[column].HasFixedLength) {
                                            // Each column without a share starts from its natural
                                            // width. If no unlocked column has natural width, all
                                            // such columns share the extra by natural width.
                                            // Otherwise only unlocked columns grow: extra 60 over
                                            // unlocked naturals of 100 and 200 adds 20 and 40, and
                                            // locked ones keep their natural width.
                                            columnOffsets[column] = working[column].Length;
                                            if (unlockedWidthSum == 0) {
                                                if (naturalWidthSum > 0) {
                                                    columnOffsets[column] +=
                                                        extra * columnOffsets[column] / naturalWidthSum;
                                                }
                                            }
                                            else if (!working[column].IsLocked &&
                                                     unlockedWidthSum > 0) {
                                                columnOffsets[column] +=
                                                    extra * columnOffsets[column] / unlockedWidthSum;
                                            }

                                            // Each assigned width is taken off remainingWidth, so
                                            // the caller sees what is left after these columns.
                                            remainingWidth -= columnOffsets[column];
                                        }
                                    }
                                }
                            }
                        }
                    }
            }

            /// <summary>
            /// Every grid cell this distributor creates is a ColumnCell, so each one builds its
            /// border set through ColumnCell.Init.
            /// </summary>
            protected override TableLayout.TableGrid.GridCell CreateCell(
                FoElement element, 
                Area area, 
                byte flags) {
                return new TableColumnArea.ColumnCell(
                        element,
                        area,
                        flags);
            }

            /// <summary>
            /// Builds the table's own border box from the table and its BorderCollapse style. With
            /// no row groups it returns at once, which also skips OnResolved.
            /// </summary>
            protected override void Resolve() {
                gridBox = BoxSpacing.Create(
                        table,
                        true,
                        (byte)table.CellStyle.BorderCollapse);
                if (rowGroups.Count == 0) {
                        return;
                    }

                // Border resolution runs only when writingMode is not 3; in that case only the
                // table box is built before OnResolved.
                if (writingMode != 3) {

                    // Resolve the borders between adjacent columns
                    if (spanRows != null) {
                        // Neighbouring column specs agree on their shared edge when the right one
                        // is primary. The stronger border by IsAtLeast is given to both, and the
                        // side that lost gets its StartsHere or EndsHere flag cleared.
                        for (int index = 0; index < spanRows.Count - 1; index++) {
                            var current = spanRows[index] as TableLayout.TableGrid.GridColumnSpec;
                            var next = spanRows[index + 1] as TableLayout.TableGrid.GridColumnSpec;

                            if (current != null &&
                                next != null &&
                                next.IsPrimary) {
                                if (current.BoxSpan.End.IsAtLeast(next.BoxSpan.Start)) {
                                    next.BoxSpan.Start = current.BoxSpan.End;
                                    next.StartsHere = false;
                                }
                                else {
                                    current.BoxSpan.End = next.BoxSpan.Start;
                                    current.EndsHere = false;
                                }
                            }
                        }
                    }

                    // Init padding on border edge for row and column
                    var group = rowGroups[0] as TableLayout.TableGrid.GridRowGroup;
                    // The first group's before edge takes the table's before border when the
                    // table's is stronger; startsAtCellStart records that this happened.
                    var firstRow = group.Rows[0] as TableLayout.TableGrid.GridRow;
                    startsAtCellStart = !(group.BoxSpan.Before.IsAtLeast(gridBox.Before));
                    if (startsAtCellStart) {
                        group.BoxSpan.Before = gridBox.Before;
                    }

                    // The last group's after edge gets the same treatment against the table's
                    // after border, recorded in endsAtCellEnd.
                    group = rowGroups[rowGroups.Count - 1] as TableLayout.TableGrid.GridRowGroup;
                    var lastRow = group.Rows[group.Rows.Count - 1] as TableLayout.TableGrid.GridRow;
                    endsAtCellEnd = !(group.BoxSpan.After.IsAtLeast(gridBox.After));
                    if (endsAtCellEnd) {
                        group.BoxSpan.After = gridBox.After;
                    }

                    // The first column spec is used only when spanRows exists. The last one is
                    // used only when spanRows has at least columnCount entries; otherwise
                    // lastColumn stays null and the end-column checks below are skipped.
                    var firstColumn = spanRows == null
                                    ? null
                                    : spanRows[0] as TableLayout.TableGrid.GridColumnSpec;
                    var lastColumn = spanRows != null && columnCount <= spanRows.Count
                                    ? spanRows[columnCount - 1] as TableLayout.TableGrid.GridColumnSpec
                                    : null;
                    // Zero-length none-style outer borders are switched to the hidden style before
                    // any comparison, so they take part in the IsAtLeast contests under that
                    // style.
                    NormalizeBorderStyles();

                    // Set padding for rows
                    foreach (TableLayout.TableGrid.GridRowGroup rowGroup in rowGroups) {
                        // fo:table border rule
                        startsAtRowStart = !rowGroup.BoxSpan.Start.IsAtLeast(gridBox.Start);
                        // Each group's start edge takes the table's start border when the table's
                        // is stronger. The flag is overwritten per group, so after the loop it
                        // holds the last group's result.
                        if (startsAtRowStart) {
                            rowGroup.BoxSpan.Start = gridBox.Start;
                        }

                        // The first column spec can then take over the group's start edge when it
                        // is stronger, and its StartsHere records whether it won.
                        if (firstColumn != null) {
                            firstColumn.StartsHere = !rowGroup.BoxSpan.Start.IsAtLeast(
                                    firstColumn.BoxSpan.Start);
                            if (firstColumn.StartsHere) {
                                rowGroup.BoxSpan.Start = firstColumn.BoxSpan.Start;
                            }
                        }

                        // fo:table border rule
                        endsAtRowEnd = !rowGroup.BoxSpan.End.IsAtLeast(gridBox.End);
                        // The end edge of each group follows the same two steps, first against the
                        // table's end border and then against the last column spec.
                        if (endsAtRowEnd) {
                            rowGroup.BoxSpan.End = gridBox.End;
                        }

                        if (lastColumn != null) {
                            lastColumn.EndsHere = !rowGroup.BoxSpan.End.IsAtLeast(
                                    lastColumn.BoxSpan.End);
                            if (lastColumn.EndsHere) {
                                rowGroup.BoxSpan.End = lastColumn.BoxSpan.End;
                            }
                        }

                        // The group's first row takes the group's before border when the group's
                        // is stronger, and its last row takes the group's after border, with
                        // StartAligned and EndAligned recording the result on the group.
                        var edgeRow = rowGroup.Rows[0] as TableLayout.TableGrid.GridRow;
                        rowGroup.StartAligned = !(edgeRow.BoxSpan.Before.IsAtLeast(
                                rowGroup.BoxSpan.Before));
                        if (rowGroup.StartAligned) {
                            edgeRow.BoxSpan.Before = rowGroup.BoxSpan.Before;
                        }

                        edgeRow = rowGroup.Rows[rowGroup.Rows.Count - 1] as TableLayout.TableGrid.GridRow;
                        rowGroup.EndAligned = !(edgeRow.BoxSpan.After.IsAtLeast(
                                rowGroup.BoxSpan.After));
                        if (rowGroup.EndAligned) {
                            edgeRow.BoxSpan.After = rowGroup.BoxSpan.After;
                        }

                        // previousRow is reset per group, so the vertical resolution below only
                        // compares rows within one group.
                        TableLayout.TableGrid.GridRow previousRow = null;

                        // For each row in rows
                        for (int rowIndex = 0; rowIndex < rowGroup.Rows.Count; rowIndex++) {
                            var row = rowGroup.Rows[rowIndex] as TableLayout.TableGrid.GridRow;

                            // Set padding
                            rowGroup.StartsHere = !row.BoxSpan.Start.IsAtLeast(
                                    rowGroup.BoxSpan.Start);
                            // Each row's start and end edges take the group's when the group's are
                            // stronger. The group's StartsHere and EndsHere flags are overwritten
                            // per row and end up holding the last row's result.
                            if (rowGroup.StartsHere) {
                                row.BoxSpan.Start = rowGroup.BoxSpan.Start;
                            }

                            rowGroup.EndsHere = !row.BoxSpan.End.IsAtLeast(
                                    rowGroup.BoxSpan.End);
                            if (rowGroup.EndsHere) {
                                row.BoxSpan.End = rowGroup.BoxSpan.End;
                            }

                            var edgeCell = row[0];

                            // Table Rule
                            if (edgeCell != null &&
                                edgeCell.BoxSpan.Start == BorderSpecification.None) {
                                // The first cell's start is compared only when it is the None
                                // specification. When the row's start wins, the cell gets a Clone,
                                // so later changes to the cell border do not reach the row.
                                row.StartsHere = !edgeCell.BoxSpan.Start.IsAtLeast(
                                        row.BoxSpan.Start);
                                if (row.StartsHere) {
                                    edgeCell.BoxSpan.Start = row.BoxSpan.Start.Clone();
                                }
                            }

                            // The last cell is only looked at when the row has an entry for every
                            // column; shorter rows leave their end edge alone.
                            edgeCell = row.Count == columnCount 
                                    ? row[row.Count - 1]
                                    : null;

                            // Table Rule
                            if (edgeCell != null &&
                                edgeCell.BoxSpan.End == BorderSpecification.None) {
                                row.EndsHere = !edgeCell.BoxSpan.End.IsAtLeast(
                                        row.BoxSpan.End);
                                if (row.EndsHere) {
                                    edgeCell.BoxSpan.End = row.BoxSpan.End.Clone();
                                }
                            }

                            // First and last row are checked by reference against the first row of
                            // the first group and the last row of the last group.
                            var isFirstRow = ( row == firstRow );
                            var isLastRow = ( row == lastRow );

                            // For each cell in rows
                            for (int cellIndex = 0; cellIndex < row.Count; cellIndex++) {
                                var cell = row[cellIndex];
                                // Positions without a cell are skipped.
                                if (cell == null) {
                                    continue;
                                }

                                // Table part rule
                                if (!isFirstRow ||
                                    cell.BoxSpan.Before == BorderSpecification.None) {
                                    // A cell's before border takes the row's when the row's is
                                    // stronger, except in the table's first row, where this only
                                    // happens if the cell's before is the None specification. The
                                    // after border follows the same rule for the last row.
                                    row.StartAligned = !cell.BoxSpan.Before.IsAtLeast(
                                            row.BoxSpan.Before);
                                    if (row.StartAligned) {
                                        cell.BoxSpan.Before = row.BoxSpan.Before;
                                    }
                                }

                                // Table part rule
                                if (!isLastRow ||
                                    cell.BoxSpan.After == BorderSpecification.None) {
                                    row.EndAligned = !cell.BoxSpan.After.IsAtLeast(
                                            row.BoxSpan.After);
                                    if (row.EndAligned) {
                                        cell.BoxSpan.After = row.BoxSpan.After;
                                    }
                                }

                                //  Table rule
                                var nextCell = (cellIndex + 1) < row.Count
                                                ? row[cellIndex + 1]
                                                : null;
                                // Horizontal neighbours are compared only when the current cell is
                                // on its first row and the next position is the origin of its
                                // cell, so each shared vertical edge is handled once.
                                if (cell != null &&
                                    cell.IsFirstRow &&
                                    nextCell != null &&
                                    nextCell.IsOrigin) {
                                    // With equal row spans the pair shares one edge: the stronger
                                    // of the left end and right start is given to both, and the
                                    // loser's EndsHere or StartsHere is cleared.
                                    if (cell.RowSpanValue == nextCell.RowSpanValue) {
                                        if (cell.BoxSpan.End.IsAtLeast(nextCell.BoxSpan.Start)) {
                                            nextCell.BoxSpan.Start = cell.BoxSpan.End;
                                            nextCell.StartsHere = false;
                                        }
                                        else {
                                            cell.BoxSpan.End = nextCell.BoxSpan.Start;
                                            cell.EndsHere = false;
                                        }
                                    }
                                    else {
                                        // With unequal row spans, the side that has covered fewer
                                        // rows moves down to the cell at its column that many rows
                                        // below, adding that cell's row span. The longer side's
                                        // edge is applied to each cell met whenever IsAtLeast
                                        // favours it. For example, left spanning 3 against three
                                        // right cells of span 1 walks right spans 1, 2, 3 and
                                        // stops.
                                        var left = cell;
                                        var leftSpan = left.RowSpanValue;
                                        var right = nextCell;
                                        var rightSpan = right.RowSpanValue;
                                        var conflict = false;
                                        var skipped = false;
                                        while (leftSpan != rightSpan) {
                                            var leftLonger = leftSpan > rightSpan;
                                            var border = leftLonger
                                                            ? left.BoxSpan.End
                                                            : right.BoxSpan.Start;

                                            if (!conflict) {
                                                if (leftLonger) {
                                                    left.EndsHere = false;
                                                }
                                                else {
                                                    right.StartsHere = false;
                                                }
                                            }

                                            while (leftLonger ? leftSpan > rightSpan : leftSpan < rightSpan) {
                                                if (!skipped) {
                                                    if (conflict) {
                                                        if (leftLonger) {
                                                            right.StartsHere = false;
                                                        }
                                                        else {
                                                            left.EndsHere = false;
                                                        }
                                                    }
                                                    else if (border.IsAtLeast(leftLonger ? right.BoxSpan.Start : left.BoxSpan.End)) {
                                                        if (leftLonger) {
                                                            right.BoxSpan.Start = border;
                                                        }
                                                        else {
                                                            left.BoxSpan.End = border;
                                                        }
                                                    }
                                                }

                                                skipped = false;
                                                var rowOffset = leftLonger ? rightSpan : leftSpan;
                                                var spannedRow = rowIndex + rowOffset < rowGroup.Rows.Count
                                                                    ? rowGroup.Rows[rowIndex + rowOffset] as TableLayout.TableGrid.GridRow
                                                                    : null;
                                                // Past the group's last row the spans are forced
                                                // equal, which ends both loops.
                                                if (spannedRow == null) {
                                                    leftSpan = rightSpan;
                                                    break;
                                                }

                                                if (leftLonger) {
                                                    // A missing cell on the shorter side counts as one
                                                    // row. It is marked skipped so nothing is written to
                                                    // it, the longer side loses its end flag, and
                                                    // conflict is set.
                                                    right = cellIndex + 1 < spannedRow.Count ? spannedRow[cellIndex + 1] : null;
                                                    if (right != null) {
                                                        rightSpan += right.RowSpanValue;
                                                    }
                                                    else {
                                                        rightSpan++;
                                                        skipped = true;
                                                        left.EndsHere = false;
                                                        conflict = true;
                                                    }
                                                }
                                                else {
                                                    left = cellIndex < spannedRow.Count ? spannedRow[cellIndex] : null;
                                                    if (left != null) {
                                                        leftSpan += left.RowSpanValue;
                                                    }
                                                    else {
                                                        leftSpan++;
                                                        skipped = true;
                                                        right.StartsHere = false;
                                                        conflict = true;
                                                    }
                                                }
                                            }

                                            // After each run, a conflict only clears the shorter
                                            // side's flag. Without one, the longer side's border
                                            // is given to the last cell reached when it is
                                            // stronger.
                                            if (conflict) {
                                                if (leftLonger) {
                                                    if (right != null) {
                                                        right.StartsHere = false;
                                                    }
                                                }
                                                else if (left != null) {
                                                    left.EndsHere = false;
                                                }
                                            }
                                            else if (border.IsAtLeast(leftLonger ? right.BoxSpan.Start : left.BoxSpan.End)) {
                                                if (leftLonger) {
                                                    right.BoxSpan.Start = border;
                                                }
                                                else {
                                                    left.BoxSpan.End = border;
                                                }
                                            }

                                            // skipped is set when the spans still differ. conflict
                                            // switches off if it was on and otherwise follows
                                            // skipped, so it lasts at most one more run.
                                            skipped = leftSpan != rightSpan;
                                            conflict = conflict ? false : skipped;
                                        }
                                    }

                                    // Table Rule
                                    // For colgroup
                                    if (spanRows != null) {
                                        // The spec of the next column is checked when it is
                                        // primary and still starts there; its start border then
                                        // competes with the shared cell edge.
                                        var column = spanRows[cellIndex + 1] as TableLayout.TableGrid.GridColumnSpec;

                                        if (column != null && column.IsPrimary && column.StartsHere) {
                                            if (cell.RowSpanValue == nextCell.RowSpanValue) {
                                                // With equal row spans, a stronger column border is
                                                // cloned once and that one copy is given to both
                                                // cell sides; otherwise the column gives up its
                                                // start.
                                                if (!cell.BoxSpan.End.IsAtLeast(column.BoxSpan.Start))
                                                    cell.BoxSpan.End = nextCell.BoxSpan.Start =
                                                        column.BoxSpan.Start.Clone();
                                                else
                                                    column.StartsHere = false;
                                            }
                                            else {
                                                // With unequal row spans each cell side is compared
                                                // with the column border on its own and gets its own
                                                // clone. Either comparison that IsAtLeast settles in
                                                // the cell's favour clears the column's StartsHere.
                                                if (!cell.BoxSpan.End.IsAtLeast(column.BoxSpan.Start))
                                                    cell.BoxSpan.End = column.BoxSpan.Start.Clone();
                                                else
                                                    column.StartsHere = false;

                                                if (!nextCell.BoxSpan.Start.IsAtLeast(column.BoxSpan.Start))
                                                    nextCell.BoxSpan.Start = column.BoxSpan.Start.Clone();
                                                else
                                                    column.StartsHere = false;
                                            }
                                        }
                                        else if (column == null || !column.StartsHere) {
                                            // When the next column does not claim the edge, the
                                            // current column's end border competes instead,
                                            // following the same equal and unequal span rules.
                                            column = spanRows[cellIndex] as TableLayout.TableGrid.GridColumnSpec;
                                            if (column != null) {
                                                if (cell.RowSpanValue == nextCell.RowSpanValue) {
                                                    column.EndsHere = !cell.BoxSpan.End.IsAtLeast(column.BoxSpan.End);
                                                    if (column.EndsHere)
                                                        cell.BoxSpan.End = nextCell.BoxSpan.Start =
                                                            column.BoxSpan.End.Clone();
                                                }
                                                else {
                                                    if (!cell.BoxSpan.End.IsAtLeast(column.BoxSpan.End))
                                                        cell.BoxSpan.End = column.BoxSpan.End.Clone();
                                                    else
                                                        column.EndsHere = false;

                                                    if (!nextCell.BoxSpan.Start.IsAtLeast(column.BoxSpan.End))
                                                        nextCell.BoxSpan.Start = column.BoxSpan.End.Clone();
                                                    else
                                                        column.EndsHere = false;
                                                }
                                            }
                                        }
                                    }
                                }
                            }

                            // Resolve the borders against the previous row
                            if (previousRow != null) {
                                // Vertically neighbouring cells in consecutive rows are compared
                                // column by column, only where the upper cell ends in its row and
                                // the lower cell starts there.
                                for (int col = 0; col < columnCount; col++) {
                                    if (col >= previousRow.Count || col >= row.Count) {
                                        continue;
                                    }

                                    var upper = previousRow[col];
                                    var lower = row[col];
                                    // Border Collapsing rule
                                    if (upper == null || lower == null || !upper.IsTrailing || !lower.IsOrigin) {
                                        continue;
                                    }

                                    // Equal column spans share one edge: the stronger of upper
                                    // after and lower before goes to both, and the loser's
                                    // EndAligned or StartAligned is cleared.
                                    if (upper.ColumnSpanValue == lower.ColumnSpanValue) { // the equal cells
                                        if (upper.BoxSpan.After.IsAtLeast(lower.BoxSpan.Before)) {
                                            lower.BoxSpan.Before = upper.BoxSpan.After;
                                            lower.StartAligned = false;
                                        }
                                        else {
                                            upper.BoxSpan.After = lower.BoxSpan.Before;
                                            upper.EndAligned = false;
                                        }
                                        continue;
                                    }

                                    // Unequal column spans use the same walk as the row-span case,
                                    // moving across columns: the side that has covered fewer
                                    // columns advances to the cell at col + span and adds its
                                    // column span.
                                    var upperCell = upper;
                                    int upperSpan = upperCell.ColumnSpanValue;
                                    var lowerCell = lower;
                                    int lowerSpan = lowerCell.ColumnSpanValue;
                                    var conflict = false;
                                    var skipped = false;
                                    while (upperSpan != lowerSpan) {
                                        var upperLonger = upperSpan > lowerSpan;
                                        var border = upperLonger
                                                        ? upperCell.BoxSpan.After
                                                        : lowerCell.BoxSpan.Before;

                                        if (!conflict) {
                                            if (upperLonger) {
                                                upperCell.EndAligned = false;
                                            }
                                            else {
                                                lowerCell.StartAligned = false;
                                            }
                                        }

                                        while (upperLonger ? upperSpan > lowerSpan : upperSpan < lowerSpan) {
                                            if (!skipped) {
                                                if (conflict) {
                                                    if (upperLonger)
                                                        lowerCell.StartAligned = false;
                                                    else
                                                        upperCell.EndAligned = false;
                                                }
                                                else if (border.IsAtLeast(upperLonger ? lowerCell.BoxSpan.Before : upperCell.BoxSpan.After)) {
                                                    if (upperLonger)
                                                        lowerCell.BoxSpan.Before = border;
                                                    else
                                                        upperCell.BoxSpan.After = border;
                                                }
                                            }

                                            skipped = false;
                                            if (upperLonger) {
                                                lowerCell = (col + lowerSpan) < row.Count ? row[col + lowerSpan] : null;
                                                if (lowerCell != null) {
                                                    lowerSpan += lowerCell.ColumnSpanValue;
                                                }
                                                else {
                                                    lowerSpan++;
                                                    skipped = true;
                                                    // A missing lower cell counts one column. A conflict
                                                    // is only raised when the upper cell's after border
                                                    // is not the None specification; the same holds for
                                                    // a missing upper cell below.
                                                    if (upperCell.BoxSpan.After != BorderSpecification.None) {
                                                        upperCell.EndAligned = false;
                                                        conflict = true;
                                                    }
                                                }
                                            }
                                            else {
                                                upperCell = (col + upperSpan) < previousRow.Count ? previousRow[col + upperSpan] : null;
                                                if (upperCell != null) {
                                                    upperSpan += upperCell.ColumnSpanValue;
                                                }
                                                else {
                                                    upperSpan++;
                                                    skipped = true;
                                                    if (lowerCell.BoxSpan.Before != BorderSpecification.None) {
                                                        lowerCell.StartAligned = false;
                                                        conflict = true;
                                                    }
                                                }
                                            }
                                        }

                                        if (conflict) {
                                            if (upperLonger) {
                                                if (lowerCell != null) lowerCell.StartAligned = false;
                                            }
                                            else if (upperCell != null) upperCell.EndAligned = false;
                                        }
                                        else if (upperLonger ? lowerCell != null : upperCell != null) {
                                            // Without a conflict, the longer side's border goes to
                                            // the last cell reached, if one exists and the border
                                            // is stronger.
                                            if (border.IsAtLeast(upperLonger ? lowerCell.BoxSpan.Before : upperCell.BoxSpan.After)) {
                                                if (upperLonger)
                                                    lowerCell.BoxSpan.Before = border;
                                                else
                                                    upperCell.BoxSpan.After = border;
                                            }
                                        }

                                        skipped = upperSpan != lowerSpan;
                                        conflict = conflict ? false : skipped;

                                        // A fresh conflict is dropped at once when the shorter
                                        // side's current border is the None specification.
                                        if (conflict) {
                                            if (upperLonger
                                                    ? lowerCell.BoxSpan.Before == BorderSpecification.None
                                                    : upperCell.BoxSpan.After == BorderSpecification.None)
                                                conflict = false;
                                        }
                                    }
                                }
                            }

                            // The current row becomes the reference for comparing the next row's
                            // before borders.
                            previousRow = row;
                        }
                    }

                    // If the first or the last cell will be craeted into iterative part then restore padding of closing
                    if (startsAtRowStart && firstColumn != null) {
                        // After all groups, startsAtRowStart holds the last group's result. If it
                        // is set and the first column's start is still weaker than the table's
                        // start, the first column loses StartsHere; the end side is handled the
                        // same way with the last column.
                        startsAtRowStart = !firstColumn.BoxSpan.Start.IsAtLeast(gridBox.Start);
                        if (startsAtRowStart)
                            firstColumn.StartsHere = false;
                    }

                    if (endsAtRowEnd && lastColumn != null) {
                        endsAtRowEnd = !lastColumn.BoxSpan.End.IsAtLeast(gridBox.End);
                        if (endsAtRowEnd)
                            lastColumn.EndsHere = false;
                    }

                    // Reinit for all rows. Special problem for row with row span as column possition
                    if (spanRows != null) {
                        // A final pass over primary column specs compares them with the origin
                        // cells of the grid's top and bottom rows whose column span fits inside
                        // the spec. Stronger column borders are cloned onto those cells.
                        var topRow = gridRows[0];
                        var bottomRow = gridRows[RowCount - 1];
                        for (int index = 0; index < spanRows.Count; index++) {
                            var column = spanRows[index] as TableLayout.TableGrid.GridColumnSpec;
                            if (column != null && column.IsPrimary) {
                                var topCell = topRow[index];
                                var bottomCell = bottomRow[index];
                                if (topCell != null && topCell.IsOrigin && topCell.ColumnSpanValue <= column.SpanCount) {
                                    column.StartAligned = !(topCell.BoxSpan.Before.IsAtLeast(column.BoxSpan.Before));
                                    if (column.StartAligned)
                                        topCell.BoxSpan.Before = column.BoxSpan.Before.Clone();
                                }
                                if (bottomCell != null && bottomCell.IsOrigin && bottomCell.ColumnSpanValue <= column.SpanCount) {
                                    column.EndAligned = !(bottomCell.BoxSpan.After.IsAtLeast(column.BoxSpan.After));
                                    if (column.EndAligned)
                                        bottomCell.BoxSpan.After = column.BoxSpan.After.Clone();
                                }
                            }
                        }
                    }
                }

                // OnResolved runs after the border passes, or right after the table box when
                // writingMode is 3.
                OnResolved();
            }

            /// <summary>
            /// Changes outer edges that are zero-length, NoneBorderStyle and fully opaque to
            /// HiddenBorderStyle. This covers the before edge of the grid's top row, the after edge
            /// of its bottom row, and the start and end edges of every row. End edges are only
            /// checked in rows that have an entry for every column.
            /// </summary>
            protected void NormalizeBorderStyles() {
                TableLayout.TableGrid.GridRow topRow = gridRows[0];
                TableLayout.TableGrid.GridRow bottomRow = gridRows[RowCount - 1];
                TableLayout.TableGrid.GridCell firstCell, lastCell;
                for (int column = 0; column < columnCount; column++) {
                    firstCell = column < topRow.Count ? topRow[column] : null;
                    lastCell = column < bottomRow.Count ? bottomRow[column] : null;

                    // Cell border model rule
                    if (firstCell != null &&
                        firstCell.IsOrigin &&
                        firstCell.BoxSpan.Before.Length == 0 &&
                        firstCell.BoxSpan.Before.Style == NoneBorderStyle &&
                        firstCell.BoxSpan.Before.Color.Alpha == 1d) {
                        firstCell.BoxSpan.Before.Style = HiddenBorderStyle;
                    }
                    if (lastCell != null &&
                        lastCell.IsOrigin &&
                        lastCell.BoxSpan.After.Length == 0 &&
                        lastCell.BoxSpan.After.Style == NoneBorderStyle &&
                        lastCell.BoxSpan.After.Color.Alpha == 1d) {
                        lastCell.BoxSpan.After.Style = HiddenBorderStyle;
                    }
                }

                foreach (TableLayout.TableGrid.GridRowGroup rowGroup in rowGroups) {
                    foreach (TableLayout.TableGrid.GridRow row in rowGroup.Rows) {
                        firstCell = row[0];
                        lastCell = row.Count == columnCount ? row[row.Count - 1] : null;

                        // Cell border model rule
                        if (firstCell != null && firstCell.IsOrigin &&
                            firstCell.BoxSpan.Start.Length == 0 &&
                            firstCell.BoxSpan.Start.Style == NoneBorderStyle &&
                            firstCell.BoxSpan.Start.Color.Alpha == 1d) {
                            firstCell.BoxSpan.Start.Style = HiddenBorderStyle;
                        }
                        if (lastCell != null && lastCell.IsFirstRow &&
                            lastCell.BoxSpan.End.Length == 0 &&
                            lastCell.BoxSpan.End.Style == NoneBorderStyle &&
                            lastCell.BoxSpan.End.Color.Alpha == 1d) {
                            lastCell.BoxSpan.End.Style = HiddenBorderStyle;
                        }
                    }
                }
            }

            /// <summary>
            /// Does nothing when headerIndex is -1 or the header is the last row. Otherwise the
            /// header row's cells get EndAligned false and the cells of the row after it get
            /// StartAligned true.
            /// </summary>
            protected void UpdateRowBoundaries() {
                if (headerIndex == -1 || headerIndex + 1 >= RowCount) {
                    return;
                }

                TableLayout.TableGrid.GridRow headerRow = gridRows[headerIndex];
                TableLayout.TableGrid.GridRow followingRow = gridRows[headerIndex + 1];
                foreach (TableLayout.TableGrid.GridCell cell in headerRow.Cells) {
                    if (cell != null)
                        cell.EndAligned = false;
                }

                foreach (TableLayout.TableGrid.GridCell cell in followingRow.Cells) {
                    if (cell != null)
                        cell.StartAligned = true;
                }
            }

            protected override void OnResolved() {
                // The table box's four edge lengths are doubled once here, for example 1 to 2.
                gridBox.Start.Length *= 2;
                gridBox.End.Length *= 2;
                gridBox.Before.Length *= 2;
                gridBox.After.Length *= 2;
                TableLayout.TableGrid.GridRow topRow = gridRows[0];
                TableLayout.TableGrid.GridRow bottomRow = gridRows[RowCount - 1];
                TableLayout.TableGrid.GridCell firstCell, lastCell;
                for (int column = 0; column < columnCount; column++) {
                    firstCell = column < topRow.Count ? topRow[column] : null;
                    lastCell = column < bottomRow.Count ? bottomRow[column] : null;
                    // Edge cell borders are also doubled, but a border that is the same object as
                    // the table box edge is skipped. Resolve can assign that object directly, and
                    // doubling it again would turn 1 into 4 instead of 2.
                    if (firstCell != null && firstCell.IsOrigin &&
                        !ReferenceEquals(gridBox.Before, firstCell.BoxSpan.Before)) {
                        firstCell.BoxSpan.Before.Length *= 2;
                    }
                    if (lastCell != null && lastCell.IsOrigin &&
                        !ReferenceEquals(gridBox.After, lastCell.BoxSpan.After)) {
                        lastCell.BoxSpan.After.Length *= 2;
                    }
                }

                foreach (TableLayout.TableGrid.GridRowGroup rowGroup in rowGroups) {
                    foreach (TableLayout.TableGrid.GridRow row in rowGroup.Rows) {
                        firstCell = row[0];
                        lastCell =
                            row.Count == columnCount
                                ? row[row.Count - 1]
                                : null;
                        // Start and end edges are doubled per row in the same way; the end edge
                        // additionally needs the cell to be on its first row and leading.
                        if (firstCell != null && firstCell.IsOrigin &&
                            !ReferenceEquals(gridBox.Start, firstCell.BoxSpan.Start)) {
                            firstCell.BoxSpan.Start.Length *= 2;
                        }
                        if (lastCell != null && lastCell.IsFirstRow &&
                            lastCell.IsLeading &&
                            !ReferenceEquals(gridBox.End, lastCell.BoxSpan.End)) {
                            lastCell.BoxSpan.End.Length *= 2;
                        }
                    }
                }

                // Header and following-row alignment flags are set last, after the lengths are
                // final.
                UpdateRowBoundaries();
            }

        }

        #endregion

        #region TableCellElement

        /// <summary>
        /// Table cell of a column area
        /// </summary>
        public class ColumnCell : TableLayout.TableGrid.GridCell {

            #region Constructors

            /// <summary>
            /// Passes element, area and flags to the base cell constructor without further work.
            /// </summary>
            public ColumnCell(
                FoElement element,
                Area area, 
                byte flags)
                : base(element,
                        area,
                        flags){
            }

            #endregion

            #region Methods

            #region Public


            /// <summary>
            /// Replaces the cell's owner with a new AdjustableArea built from the area, this cell's
            /// element and the area's property context. It then builds BoxSpan from that owner, so
            /// each cell's border set is tied to its own owner area.
            /// </summary>
            public override void Init(
                Area area, 
                byte flags) {
                ownerCell = new AdjustableArea(area, Element, area.Properties.Context);
                BoxSpan = BoxSpacing.Create(
                        ownerCell,
                        true,
                        flags);
            }

            #endregion

            #endregion

        }

        #endregion

        #region Helper classes
        /// <summary> Width slots of all columns. </summary>
        private class SlotGroup {
            /// <summary> Width slot of each column </summary>
            public TableColumnArea.Slot[] Slots;

            /// <summary>
            /// constructor
            /// </summary>
            /// <param name="counts">
            /// element counts
            /// </param>
            public SlotGroup(int counts) {
                // Fills the array with fresh slots, so every column starts at zero length, not
                // locked and without a fixed length.
                Slots = new TableColumnArea.Slot[counts];
                for (int i = 0; i < counts; i++) {
                    Slots[i] = new TableColumnArea.Slot();
                }
            }

            /// <summary>
            /// Returns a slot-by-slot copy; DistributeWidths changes these copies in its final
            /// passes while it still reads the original lengths from Slots.
            /// </summary>
            public TableColumnArea.Slot[] CloneSlots() {
                TableColumnArea.Slot[] copies = new TableColumnArea.Slot[Slots.Length];
                for (int i = 0; i < Slots.Length; i++) {
                    copies[i] = Slots[i].Clone();
                }
                return copies;
            }
        }

        /// <summary>
        /// Width record of one column. DistributeWidths uses HasFixedLength to decide whether
        /// Length is a share multiplied by a target width or an absolute natural width. IsLocked
        /// marks slots that the width steps no longer change.
        /// </summary>
        private class Slot {

            #region Variables

            /// <summary>
            /// minimum width
            /// </summary>
            public double MinLength;

            /// <summary>
            /// width, or share of the width when it is proportional
            /// </summary>
            public double Length;

            /// <summary>
            /// the width is proportional
            /// </summary>
            public bool HasFixedLength;

            /// <summary>
            /// the width is settled
            /// </summary>
            public bool IsLocked = false;

            #endregion

            #region Methods

            #region Public

            /// <summary>
            /// get clone
            /// </summary>
            /// <returns>clone</returns>
            public TableColumnArea.Slot Clone() {
                // Every field is a double or bool, so MemberwiseClone yields a fully independent
                // copy.
                return MemberwiseClone() as TableColumnArea.Slot;
            }

            #endregion

            #endregion
        }

        #endregion
    }
}
