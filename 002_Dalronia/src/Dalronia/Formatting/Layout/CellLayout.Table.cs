/*
 * Works out a table's column widths and paints its borders. ComputeColumnWidths collects the
 * table's cells and reads their stated widths through TryParseWidth. DistributeCellWidths turns
 * the cells into per-column minimum and maximum widths. One StrokeInfo per column then merges
 * stated, measured and column widths before the available width is shared out into columnWidths.
 * PaintBorders builds a grid of BorderCell crossings for the header, visible body and footer rows,
 * paints it, and then passes each cell to a border handler. Fixed WidthMode changes the cell sort
 * order, the border-merge handler and the cell handler.
 */
namespace Dalronia.Formatting.Layout {
	using Edge = Dalronia.Side;
	using LayoutAction = Dalronia.Formatting.ContentFormatMode;
	using Position = Dalronia.Vector;
	using Span = Dalronia.Formatting.Layout.Direction;
	using Axes = Dalronia.SideHelper;
    #region Using directives

    using System;
    using System.Collections.Generic;

    using Dalronia.Formatting.Contents;

    #endregion

    // Class represents table painter
    public partial class CellLayout : Track.ITrackOwner {
        /// <summary>
        /// Writes one width per column into columnWidths, which needs at least table.Columns
        /// entries. maxWidth only limits the minimum widths, and only in Fixed mode. When autoWidth
        /// is set, a width with both parts keeps only its multiplier, and a cell with a multiplier
        /// adds nothing to specifiedWidths.
        /// </summary>
        protected void ComputeColumnWidths(Dalronia.Formatting.Contents.TableContent table, double[] columnWidths, double maxWidth, double[] reservedWidths, double availableWidth, bool autoWidth, LayoutAction action) {
            // Kept because availableWidth is reduced by the minimum total further down, while the
            // final sharing works from the full width.
            double initialWidth = availableWidth;
            double[] minimumWidths = new double[table.Columns];
            double[] maximumWidths = new double[table.Columns];
            this.ArrangeTable(table);
            // A cell is added only where iCol is its last spanned column and cell.Row + ri1 equals
            // iRow, so a spanning cell is not picked up at each of its columns.
            List<Dalronia.Formatting.Contents.TableContent.Cell> cells = new List<Dalronia.Formatting.Contents.TableContent.Cell>();
            // Per column, the stated width a cell asks for beyond the columns to its left in its
            // span. DistributeCellWidths uses it to weight how spanning cells spread extra width.
            double[] specifiedWidths = new double[table.Columns];
            for (int iCol = 0; iCol < table.Columns; iCol++) {
                // Only rows below table.TableLayoutContentData.SelectedIndex are scanned, and the same bound marks
                // the last row when the bottom border is placed in PaintBorders.
                for (int iRow = 0; iRow < table.TableLayoutContentData.SelectedIndex; iRow++) {
                    int ri1;
                    Dalronia.Formatting.Contents.TableContent.Cell cell = table.GetCell(iRow, iCol, out ri1);
                    if (cell != null && cell.Row + ri1 == iRow && cell.Column + cell.ColSpan - 1 == iCol) {
                        cells.Add(cell);
                        double width, mul;
                        // Both out values use NaN for a part that is absent: width is an absolute
                        // part and mul is scaled by availableWidth.
                        if (this.TryParseWidth(cell.Width, out width, out mul)) {
                            if (!double.IsNaN(mul)) {
                                if (autoWidth) {
                                    continue;
                                }
                                if (double.IsNaN(width)) {
                                    width = 0;
                                }
                                // Example: width 10 and mul 0.25 with availableWidth 400 give 110.
                                width += mul * availableWidth;
                            }
                            // Only the span's own share is stored on its last column. A 100-wide
                            // cell over columns 0 and 1 with specifiedWidths[0] = 40 leaves 60 for
                            // column 1, kept only if it is larger than what is already there.
                            for (int i = cell.Column; i < cell.Column + cell.ColSpan - 1; i++) {
                                width -= specifiedWidths[i];
                            }
                            specifiedWidths[iCol] = Math.Max(specifiedWidths[iCol], width);
                        }
                    }
                }
            }
            // Fixed mode sets every specified width to NaN. NaN fails the >= test in
            // DistributeCellWidths, so spanning cells there split their extra width evenly.
            if (table.WidthMode == TableContent.LayoutMode.Fixed) {
                for (int i = 0; i < specifiedWidths.Length; i++) {
                     specifiedWidths[i] = double.NaN;
                }
            }
            // The comparer fixes the order in which cells claim width, both in
            // DistributeCellWidths and in the column pass below; later cells see what earlier ones
            // left.
            if (table.WidthMode == TableContent.LayoutMode.Fixed) {
                cells.Sort(this.endComparer);
            }
            else {
                cells.Sort(this.spanComparer);
            }
            DistributeCellWidths(cells, specifiedWidths, minimumWidths, maximumWidths);
            double minimumTotal = 0;
            for (int i = 0; i < minimumWidths.Length; i++) {
                minimumTotal += minimumWidths[i];
            }
            // Minima are squeezed to fit maxWidth in proportion to their size. Example: minima 60
            // and 40 with maxWidth 80 lose 12 and 8, giving 48 and 32. minimumTotal stays
            // unchanged during the loop and is set afterwards.
            if (minimumTotal > maxWidth && table.WidthMode == TableContent.LayoutMode.Fixed) {
                double excess = minimumTotal - maxWidth;
                for (int i = 0; i < minimumWidths.Length; i++) {
                    minimumWidths[i] -= excess * (minimumWidths[i] / minimumTotal);
                }
                minimumTotal = maxWidth;
            }
            // Offset holds a column's minimum width. Size holds a preferred width, or a multiplier
            // of the available width when Dashed is set. Filled marks a column an explicit width
            // has already claimed.
            StrokeInfo[] columns = new StrokeInfo[table.Columns];
            for (int i = 0; i < columns.Length; i++) {
                columns[i] = new StrokeInfo { Offset = minimumWidths[i] };
            }
            double width1;
            double mul1;
            // A cell with a stated width is handled in the first branch. A cell without one falls
            // back to its measured maximum, unless its first column is already Filled.
            foreach (Dalronia.Formatting.Contents.TableContent.Cell cell1 in cells) {
                if (this.TryParseWidth(cell1.Width, out width1, out mul1)) {
                    // A width with both parts is folded here. autoWidth keeps only the multiplier;
                    // otherwise both parts become one absolute width, such as 10 + 0.25 × 400 =
                    // 110.
                    if (!double.IsNaN(width1) && !double.IsNaN(mul1)) {
                        if (autoWidth) {
                            width1 = double.NaN;
                        }
                        else {
                            width1 += mul1 * availableWidth;
                            mul1 = double.NaN;
                        }
                    }
                    // Multiplier case: a single column keeps the largest multiplier asked of it
                    // and becomes Dashed, dropping any width held in Size.
                    if (!double.IsNaN(mul1)) {
                        if (cell1.ColSpan == 1) {
                            if (columns[cell1.Column].Dashed) {
                                columns[cell1.Column].Size = Math.Max(columns[cell1.Column].Size, mul1);
                            }
                            else {
                                columns[cell1.Column].Size = mul1;
                                columns[cell1.Column].Dashed = true;
                            }
                        }
                        else {
                            // For a span, multipliers already on its columns are subtracted first.
                            // Example: 0.6 over three columns where one holds 0.2 leaves 0.4, so
                            // the other two get 0.2 each and become Dashed and Filled. If every
                            // spanned column is already Dashed, the remainder is added evenly to
                            // all of them.
                            int unsetCount = 0;
                            double assignedPercent = 0;
                            for (int i = cell1.Column; i < cell1.Column + cell1.ColSpan; i++) {
                                if (!columns[i].Dashed) {
                                    unsetCount++;
                                }
                                else {
                                    assignedPercent += columns[i].Size;
                                }
                            }
                            double remainder = mul1 - assignedPercent;
                            if (remainder > 0) {
                                if (unsetCount == 0) {
                                    for (int i = cell1.Column; i < cell1.Column + cell1.ColSpan; i++) {
                                        columns[i].Size += remainder / cell1.ColSpan;
                                    }
                                }
                                else {
                                    for (int i = cell1.Column; i < cell1.Column + cell1.ColSpan; i++) {
                                        if (!columns[i].Dashed) {
                                            columns[i].Size = remainder / unsetCount;
                                            columns[i].Filled = true;
                                            columns[i].Dashed = true;
                                        }
                                    }
                                }
                            }
                        }
                    }
                    else if (cell1.ColSpan == 1) {
                        // An absolute width raises Size only on a column that does not hold a
                        // multiplier, since a Dashed Size is not a width.
                        if (!columns[cell1.Column].Dashed) {
                            columns[cell1.Column].Size = Math.Max(columns[cell1.Column].Size, width1);
                        }
                    }
                    else {
                        // Absolute width over a span: the sizes the spanned columns already have
                        // are taken off, and openCount counts the columns not yet Filled.
                        int openCount = 0;
                        bool hasPercent = false;
                        for (int i = cell1.Column; i < cell1.Column + cell1.ColSpan; i++) {
                            if (columns[i].Dashed) {
                                hasPercent = true;
                                break;
                            }
                            width1 -= columns[i].Size;
                            if (!columns[i].Filled) {
                                openCount++;
                            }
                        }
                        // A spanning cell that covers a percentage column gives out no width, but
                        // its first column is still marked Filled and later cells are still used.
                        if (hasPercent) {
                            width1 = 0;
                        }
                        // Leftover width first goes to open columns whose minimum exceeds an even
                        // share: each is set to its minimum and leaves the pool. The remainder is
                        // then added evenly to the open columns still left.
                        if (width1 > 0) {
                            if (openCount > 0) {
                                for (int i = cell1.Column; i < cell1.Column + cell1.ColSpan; i++) {
                                    if (!columns[i].Filled) {
                                        if (width1 > 0 && openCount > 0 && width1 / openCount < columns[i].Offset) {
                                            columns[i].Size = columns[i].Offset;
                                            columns[i].Filled = true;
                                            width1 -= columns[i].Offset;
                                            openCount--;
                                        }
                                    }
                                }
                                if (width1 > 0 && openCount > 0) {
                                    for (int i = cell1.Column; i < cell1.Column + cell1.ColSpan; i++) {
                                        if (!columns[i].Filled) {
                                            columns[i].Size += width1 / openCount;
                                            columns[i].Filled = true;
                                        }
                                    }
                                }
                            }
                            else {
                                // With no open column, the leftover is split evenly over the whole
                                // span.
                                for (int i = cell1.Column; i < cell1.Column + cell1.ColSpan; i++) {
                                    columns[i].Size += width1 / cell1.ColSpan;
                                }
                            }
                        }
                    }
                    // After any stated width, the cell's first column counts as Filled even if
                    // nothing was added. A later cell without a width that starts there is then
                    // skipped.
                    columns[cell1.Column].Filled = true;
                }
                else if (!columns[cell1.Column].Filled) {
                    // The target is the maximum width of the last spanned column (the last column
                    // if the span runs past the table), not a sum over the span. Example: columns
                    // 1–2 with maximumWidths[2] = 120 and sizes 30 and 50 leave 40, giving 20 more
                    // to each open column.
                    int openCount = 0;
                    width1 = cell1.Column + cell1.ColSpan < maximumWidths.Length ? maximumWidths[cell1.Column + cell1.ColSpan - 1] : maximumWidths[maximumWidths.Length - 1];
                    for (int i = cell1.Column; i < cell1.Column + cell1.ColSpan; i++) {
                        width1 -= columns[i].Size;
                        if (!columns[i].Filled) {
                            openCount++;
                        }
                    }
                    if (width1 > 0) {
                        if (openCount > 0) {
                            for (int i = cell1.Column; i < cell1.Column + cell1.ColSpan; i++) {
                                if (!columns[i].Filled) {
                                    columns[i].Size += width1 / openCount;
                                }
                            }
                        }
                        else {
                            for (int i = cell1.Column; i < cell1.Column + cell1.ColSpan; i++) {
                                columns[i].Size += width1 / cell1.ColSpan;
                            }
                        }
                    }
                }
            }
            // Widths set on columns are applied after the cell widths. Only columns whose Count is
            // 1 are used. An absolute column width replaces the cell-derived width only on a
            // column not yet Filled; otherwise the larger of the two is kept.
            for (int i = 0; i < table.Columns; i++) {
                Dalronia.Formatting.Contents.TableContent.Column column = table.ColumnSlots[i];
                if (column != null && column.Count == 1 && this.TryParseWidth(column.Width, out width1, out mul1)) {
                    if (!double.IsNaN(width1) && !double.IsNaN(mul1)) {
                        if (autoWidth) {
                            width1 = double.NaN;
                        }
                        else {
                            width1 += mul1 * availableWidth;
                            mul1 = double.NaN;
                        }
                    }
                    if (double.IsNaN(mul1) && !columns[i].Dashed) {
                        if (!columns[i].Filled && width1 > 0) {
                            columns[i].Size = width1;
                        }
                        else {
                            columns[i].Size = Math.Max(columns[i].Size, width1);
                        }
                    }
                    else if (!double.IsNaN(mul1)) {
                        // A column multiplier acts like a single-cell multiplier: the larger
                        // multiplier wins, and the column turns Dashed, dropping any absolute
                        // Size.
                        if (columns[i].Dashed) {
                            columns[i].Size = Math.Max(columns[i].Size, mul1);
                        }
                        else {
                            columns[i].Size = mul1;
                            columns[i].Dashed = true;
                        }
                    }
                    else if (!columns[i].Dashed) {
                        columns[i].Size = Math.Max(columns[i].Size, width1);
                    }
                }
            }
            // This is what remains once every minimum is met. Tiny rounding errors are snapped to
            // zero so that an exact fit is not treated as too narrow.
            availableWidth -= minimumTotal;
            if (Math.Abs(availableWidth) < 0.0001) {
                availableWidth = 0;
            }
            // If even the minima do not fit, each column gets its minimum, the sum exceeds the
            // width given, and no sharing is done.
            if (availableWidth < 0) {
                for (int i = 0; i < columns.Length; i++) {
                    columnWidths[i] = columns[i].Offset;
                }
                return;
            }
            double percentTotal = 0;
            double fixedTotal = 0;
            double flexibleTotal = 0;
            // The passes below change a copy; columns still supplies the untrimmed multipliers
            // summed into percentTotal.
            StrokeInfo[] working = new StrokeInfo[columns.Length];
            for (int i = 0; i < columns.Length; i++) {
                working[i] = columns[i].Clone();
            }
            // Multipliers are capped at a running total of 1. Example: 0.7 then 0.5 trims the
            // second to 0.3 in working, and a third multiplier column drops to its minimum.
            // percentTotal adds the untrimmed sizes, reaching 1.2 here, and is clamped to 1 below.
            // Other columns start at their minimum and add their preferred Size to flexibleTotal.
            for (int i = 0; i < working.Length; i++) {
                if (working[i].Dashed) {
                    if (percentTotal < 1 && (percentTotal + working[i].Size >= 1)) {
                        working[i].Size -= (percentTotal + working[i].Size - 1.0);
                    }
                    else if (percentTotal >= 1) {
                        working[i].Size = working[i].Offset;
                        working[i].Dashed = false;
                        columnWidths[i] = working[i].Offset;
                        fixedTotal += working[i].Offset;
                    }
                    percentTotal += columns[i].Size;
                }
                else {
                    columnWidths[i] = working[i].Offset;
                    fixedTotal += working[i].Offset;
                    flexibleTotal += working[i].Size;
                }
            }
            // With nothing to share, columnWidths keeps the minima written above.
            if (fixedTotal == 0 && percentTotal == 0 && flexibleTotal == 0) {
                return;
            }
            double totalWidth = initialWidth;
            // Multipliers claim the whole table, so the width left after the other columns' minima
            // is shared by multiplier. A column whose share is below its minimum gets the minimum
            // and leaves the pool.
            if (percentTotal >= 1) {
                percentTotal = 1;
                availableWidth = totalWidth - fixedTotal;
                bool _modified = false;
                for (int i = 0; i < working.Length; i++) {
                    if (working[i].Dashed) {
                        if (availableWidth * working[i].Size >= working[i].Offset) {
                            columnWidths[i] = availableWidth * working[i].Size;
                        }
                        else {
                            columnWidths[i] = working[i].Offset;
                            availableWidth -= working[i].Offset;
                            working[i].Dashed = false;
                            _modified = true;
                            percentTotal -= working[i].Size;
                        }
                    }
                }
                // After a demotion, the remaining multiplier columns are rescaled over what is
                // left. Example: 400 left, two columns at 0.5 with minima 150 and 250. The second
                // gets 250, leaving 150 and a total of 0.5, so the first becomes 150 × 0.5 / 0.5 =
                // 150. With no demotion, the first shares stand.
                if (_modified) {
                    for (int i = 0; i < working.Length; i++) {
                        if (working[i].Dashed) {
                            columnWidths[i] = availableWidth * working[i].Size / percentTotal;
                        }
                    }
                    return;
                }
            }
            else {
                bool _modified = false;
                // scale is the table width at which the other columns' preferred sizes fill
                // exactly 1 - percentTotal, raised until every multiplier column reaches its
                // minimum. Example: flexibleTotal 300 and percentTotal 0.25 give 400. A 0.25
                // column with minimum 120 needs 480, so it gets 120. The result is used only if
                // scale fits in totalWidth.
                if (autoWidth) {
                    double scale = flexibleTotal / (1 - percentTotal);
                    for (int i = 0; i < working.Length; i++) {
                        if (working[i].Size > 0 && working[i].Dashed && working[i].Offset / working[i].Size > scale) {
                            scale = working[i].Offset / working[i].Size;
                        }
                    }
                    if (scale <= totalWidth) {
                        for (int i = 0; i < working.Length; i++) {
                            if (working[i].Dashed) {
                                columnWidths[i] = working[i].Size * scale;
                            }
                            else {
                                columnWidths[i] = working[i].Size;
                            }
                        }
                        _modified = true;
                    }
                }
                // Otherwise the full width is shared. Multiplier columns take their share of
                // totalWidth; one whose share is below its minimum becomes a fixed column at that
                // minimum. Other columns start at their minimum; preferredSum adds their preferred
                // sizes and unfixedSum those not Filled.
                if (!_modified) {
                    availableWidth = totalWidth;
                    double percentSum = 0;
                    double fixedSum = 0;
                    double preferredSum = 0;
                    double unfixedSum = 0;
                    bool clipped = false;
                    for (int i = 0; i < working.Length; i++) {
                        if (working[i].Dashed) {
                            if (availableWidth * working[i].Size >= working[i].Offset) {
                                columnWidths[i] = availableWidth * working[i].Size;
                                percentSum += columnWidths[i];
                            }
                            else {
                                columnWidths[i] = working[i].Offset;
                                working[i].Dashed = false;
                                percentTotal -= working[i].Size;
                                working[i].Size = working[i].Offset;
                                clipped = true;
                                fixedSum += columnWidths[i];
                                preferredSum += columnWidths[i];
                            }
                        }
                        else {
                            columnWidths[i] = working[i].Offset;
                            fixedSum += columnWidths[i];
                            preferredSum += working[i].Size;
                            if (!working[i].Filled) {
                                unfixedSum += working[i].Size;
                            }
                        }
                    }
                    // If a demotion leaves multipliers plus fixed widths too wide, the multiplier
                    // columns are rescaled over what the fixed ones leave, and sharing ends.
                    // Otherwise the multiplier shares are taken out and the rest goes to the other
                    // columns.
                    if (clipped) {
                        if ((percentSum + fixedSum) > availableWidth) {
                            availableWidth -= fixedSum;
                            if (percentTotal > 0) {
                                for (int i = 0; i < working.Length; i++) {
                                    if (working[i].Dashed) {
                                        columnWidths[i] = availableWidth * working[i].Size / percentTotal;
                                    }
                                }
                            }
                            _modified = true;
                        }
                        else {
                            availableWidth -= percentSum;
                        }
                    }
                    else {
                        availableWidth -= percentSum;
                    }
                    if (!_modified) {
                        // With too little room for preferred sizes, each column keeps its minimum
                        // plus the same fraction of its stretch toward its preferred size.
                        // Example: 300 left, columns 50/150 and 50/250; 200 remaining over a range
                        // of 300 gives 116.67 and 183.33. The 0.01 margin stops rounding from
                        // forcing a shrink.
                        if (preferredSum > availableWidth + 0.01) {
                            double remaining = availableWidth - fixedSum;
                            double range = preferredSum - fixedSum;
                            if (range > 0) {
                                for (int i = 0; i < working.Length; i++) {
                                    if (!working[i].Dashed) {
                                        double stretch = working[i].Size - working[i].Offset;
                                        columnWidths[i] = working[i].Offset + stretch * remaining / range;
                                        availableWidth -= columnWidths[i];
                                    }
                                }
                            }
                        }
                        else {
                            // Spare width is handed out in proportion to size. Example: extra 100
                            // and preferredSum 400 with unfixedSum 0 give a column of preferred
                            // size 100 another 25. When unfixedSum is not zero, only columns not
                            // Filled grow. When preferredSum is zero, every column grows by its
                            // current width over percentSum.
                            double extra = availableWidth - preferredSum;
                            for (int i = 0; i < working.Length; i++) {
                                if (preferredSum == 0) {
                                    double share = percentSum > 0 ? extra * columnWidths[i] / percentSum : 0;
                                    columnWidths[i] += share;
                                    availableWidth -= share;
                                }
                                else {
                                    if (!working[i].Dashed) {
                                        columnWidths[i] = working[i].Size;
                                        if (unfixedSum == 0) {
                                            if (preferredSum > 0) {
                                                columnWidths[i] += extra * columnWidths[i] / preferredSum;
                                            }
                                        }
                                        else {
                                            if (!working[i].Filled) {
                                                if (unfixedSum > 0) {
                                                    columnWidths[i] += extra * columnWidths[i] / unfixedSum;
                                                }
                                            }
                                        }
                                        availableWidth -= columnWidths[i];
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Spreads each cell's measured widths over the columns it spans. In this method MaxWidth
        /// feeds the maximum widths and MinWidth feeds the minimum widths. A single-column cell keeps
        /// the larger value.
        /// </summary>
        private static void DistributeCellWidths(List<Dalronia.Formatting.Contents.TableContent.Cell> cells, double[] specifiedWidths, double[] minimumWidths, double[] maximumWidths) {
            // Cells arrive in the caller's sorted order, and spanning cells read what earlier
            // cells left, so that order changes the result.
            foreach (Dalronia.Formatting.Contents.TableContent.Cell cell in cells) {
                double width = cell.MaxWidth;
                double mul = cell.MinWidth;
                if (cell.ColSpan == 1) {
                    maximumWidths[cell.Column] = Math.Max(maximumWidths[cell.Column], width);
                    minimumWidths[cell.Column] = Math.Max(minimumWidths[cell.Column], mul);
                }
                else {
                    // For a span, only the excess of the cell's widths over the current sums of
                    // its columns is added.
                    double maxSum = 0;
                    double minSum = 0;
                    double specifiedSum = 0;
                    // Stays true only if every spanned column has a specified width at least equal
                    // to its minimum. NaN, as in Fixed mode, fails the test.
                    bool _greater = true;
                    for (int i = cell.Column; i < cell.Column + cell.ColSpan; i++) {
                        maxSum += maximumWidths[i];
                        minSum += minimumWidths[i];
                        specifiedSum += specifiedWidths[i];
                        if (!(specifiedWidths[i] >= minimumWidths[i])) {
                            _greater = false;
                        }
                    }
                    // Without usable specified widths, the excess is split evenly. Example: a cell
                    // minimum of 200 over two columns summing 100 adds 50 to each.
                    if (!_greater || specifiedSum == 0) {
                        double add = width - maxSum;
                        if (add > 0) {
                            for (int i = cell.Column; i < cell.Column + cell.ColSpan; i++) {
                                maximumWidths[i] += add / cell.ColSpan;
                            }
                        }
                        add = mul - minSum;
                        if (add > 0) {
                            for (int i = cell.Column; i < cell.Column + cell.ColSpan; i++) {
                                minimumWidths[i] += add / cell.ColSpan;
                            }
                        }
                    }
                    else {
                        // Otherwise the excess follows how far each specified width exceeds its
                        // minimum. Example: minima 50 and 50, specified 100 and 150, cell minimum
                        // 200; the excess of 100 splits into 100 × 50/150 ≈ 33.3 and 100 × 100/150
                        // ≈ 66.7.
                        if (width > maxSum) {
                            for (int i = cell.Column; i < cell.Column + cell.ColSpan; i++) {
                                maximumWidths[i] += Math.Max(0, (width - maxSum) * (specifiedWidths[i] - minimumWidths[i]) / (specifiedSum - minSum));
                            }
                        }
                        if (mul > minSum) {
                            for (int i = cell.Column; i < cell.Column + cell.ColSpan; i++) {
                                minimumWidths[i] += Math.Max(0, (mul - minSum) * (specifiedWidths[i] - minimumWidths[i]) / (specifiedSum - minSum));
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Paints the grid lines, then each cell's own borders, for the header rows, the body rows
        /// the grid holds from FirstRow, and the footer rows. Rows run downward by decreasing Y
        /// from the content's top-left corner.
        /// </summary>
        protected void PaintBorders(Position origin, Span visibleSpan, Span clipSpan) {
            // Both casts throw unless Content2.Children2 is a TableContent and childGrid is a
            // CellGrid.
            Dalronia.Formatting.Contents.TableContent table = (Dalronia.Formatting.Contents.TableContent)Content2.Children2;
            CellGrid grid = (CellGrid)childGrid;
            // rowIndices maps each painted row to its table row. Header rows keep their index,
            // body rows are shifted by grid.FirstRow, and footer rows follow the table's BodyRows
            // rows.
            int rowCount = table.HeaderRows + grid.RowCount + table.FooterRows;
            // There is one entry per grid-line crossing, so the array is one larger than the
            // painted rows and the columns in each direction.
            BorderCell[,] borderCells = new BorderCell[rowCount + 1, table.Columns + 1];
            // Starts from origin and adds the content's Start and Before extents plus the table's
            // own Extent along Before.
            Position topLeft = origin + Axes.ToPoint(Span.Start, Extents.ContentValues[Span.Start]) + Axes.ToPoint(Span.Before, Extents.ContentValues[Span.Before]) + Axes.ToPoint(Span.Before, table.TableLayoutContentData.Extent);
            int columnCount = table.Columns;
            int[] rowIndices = new int[rowCount];
            int i;
            for (i = 0; i < table.HeaderRows; i++) {
                rowIndices[i] = i;
            }
            int offset = table.HeaderRows;
            for (i = 0; i < grid.RowCount; i++) {
                rowIndices[offset + i] = offset + i + grid.FirstRow;
            }
            offset += grid.RowCount;
            for (i = 0; i < table.FooterRows; i++) {
                rowIndices[i + offset] = table.HeaderRows + table.BodyRows + i;
            }
            MergePairHandler mergeBorders;
            if (table.WidthMode == Dalronia.Formatting.Contents.TableContent.LayoutMode.Fixed) {
                mergeBorders = BuildOffsetBorderLines;
            }
            else {
                mergeBorders = BuildBorderLines;
            }
            // Heights follow the painted order. The StartAnchor and EndAnchor heights fill the
            // header and footer slots, so their HeightCount must match HeaderRows and FooterRows
            // for the body heights to line up with rowIndices.
            double[] rowHeights = new double[rowIndices.Length];
            int index = 0;
            if (table.HeaderRows > 0) {
                for (i = 0; i < table.TableLayoutContentData.StartAnchor.HeightCount; i++) {
                    rowHeights[index++] = table.TableLayoutContentData.StartAnchor.GetHeight(i);
                }
            }
            for (i = 0; i < grid.RowCount; i++) {
                rowHeights[index++] = grid.GetHeight(i + grid.FirstRow);
            }
            if (table.FooterRows > 0) {
                for (i = 0; i < table.TableLayoutContentData.EndAnchor.HeightCount; i++) {
                    rowHeights[index++] = table.TableLayoutContentData.EndAnchor.GetHeight(i);
                }
            }
            // top moves only the top grid line; the rows below are placed from topLeft.Y.
            double top = topLeft.Y;
            // In fixed layout, the top grid line is pushed down by half of the table's top border.
            // When the first painted row is row 0, it is pushed down again by half of that row's
            // VerticalSpacing.
            if (table.WidthMode == Dalronia.Formatting.Contents.TableContent.LayoutMode.Fixed && table.Rows[rowIndices[0]].SeparateBorders) {
                if (table.TableBorders[Edge.Top] != null) {
                    top += table.TableBorders[Edge.Top].Length / 2.0;
                }
                if (rowIndices[0] == 0) {
                    top += table.Rows[rowIndices[0]].VerticalSpacing / 2.0;
                }
            }
            // The left and right grid lines are offset by half of the table's outer widths when
            // HeightMode is Fixed. The right line also moves by half of the first row's HorizontalSpacing.
            double dx = 0;
            if (table.HeightMode == Dalronia.Formatting.Contents.TableContent.LayoutMode.Fixed) {
                dx = table.TableLayoutContentData.Low / 2.0;
            }
            // dxmax is applied only when table.Rows[0] has SeparateBorders, whichever row is
            // painted first.
            double dxmax = 0;
            if (table.Rows[0].SeparateBorders) {
                if (table.HeightMode == Dalronia.Formatting.Contents.TableContent.LayoutMode.Fixed) {
                    dxmax = table.TableLayoutContentData.High / 2.0;
                    dxmax += table.Rows[0].HorizontalSpacing / 2.0;
                }
                else {
                    dxmax += table.Rows[0].HorizontalSpacing / 2.0;
                }
            }
            // Each crossing merges the RightBorder of the crossing to its left, the BottomBorder
            // of the one above, and Forward and Backward at that row and column; a missing
            // neighbour is passed as null. x comes from Samples, with dx and dxmax on the outer
            // columns. The last column passes no Backward, and Forward must have Columns + 1
            // columns.
            borderCells[0, 0] = new BorderCell(new Position(topLeft.X + dx, top), mergeBorders(null, null, table.TableLayoutContentData.Forward[rowIndices[0], 0], table.TableLayoutContentData.Backward[rowIndices[0], 0], 0));
            for (i = 1; i < columnCount; i++) {
                borderCells[0, i] = new BorderCell(new Position(topLeft.X + table.TableLayoutContentData.Samples[i], top), mergeBorders(borderCells[0, i - 1].RightBorder, null, table.TableLayoutContentData.Forward[rowIndices[0], i], table.TableLayoutContentData.Backward[rowIndices[0], i], 0));
            }
            borderCells[0, columnCount] = new BorderCell(new Position(topLeft.X + table.TableLayoutContentData.Samples[columnCount] + dxmax, top), mergeBorders(borderCells[0, columnCount - 1].RightBorder, null, table.TableLayoutContentData.Forward[rowIndices[0], columnCount], null, 0));
            double y = topLeft.Y;
            // Each further row line sits below the previous one by that row's height.
            for (i = 1; i < rowCount; i++) {
                y -= rowHeights[i - 1];
                borderCells[i, 0] = new BorderCell(new Position(topLeft.X + dx, y), mergeBorders(null, borderCells[i - 1, 0].BottomBorder, table.TableLayoutContentData.Forward[rowIndices[i], 0], table.TableLayoutContentData.Backward[rowIndices[i], 0], 0));
                for (int j = 1; j < columnCount; j++) {
                    borderCells[i, j] = new BorderCell(new Position(topLeft.X + table.TableLayoutContentData.Samples[j], y), mergeBorders(borderCells[i, j - 1].RightBorder, borderCells[i - 1, j].BottomBorder, table.TableLayoutContentData.Forward[rowIndices[i], j], table.TableLayoutContentData.Backward[rowIndices[i], j], 0));
                }
                borderCells[i, columnCount] = new BorderCell(new Position(topLeft.X + table.TableLayoutContentData.Samples[columnCount] + dxmax, y), mergeBorders(borderCells[i, columnCount - 1].RightBorder, borderCells[i - 1, columnCount].BottomBorder, table.TableLayoutContentData.Forward[rowIndices[i], columnCount], null, 0));
            }
            // The bottom line passes no Forward and reads Backward at the row after the last
            // painted one, so Backward needs a row there. The line moves lower by half the bottom
            // border, and by half the last row's VerticalSpacing when that row is the one just
            // below SelectedIndex.
            y -= rowHeights[rowHeights.Length - 1];
            if (table.Rows[rowIndices[rowIndices.Length - 1]].SeparateBorders) {
                if (rowIndices[rowIndices.Length - 1] == table.TableLayoutContentData.SelectedIndex - 1) {
                    y -= table.Rows[table.TableLayoutContentData.SelectedIndex - 1].VerticalSpacing / 2.0;
                }
                if (table.TableBorders[Edge.Bottom] != null) {
                    y -= table.TableBorders[Edge.Bottom].Length / 2.0;
                }
            }
            int nextRow = rowIndices[rowIndices.Length - 1] + 1;
            borderCells[rowCount, 0] = new BorderCell(new Position(topLeft.X + dx, y), mergeBorders(null, borderCells[rowCount - 1, 0].BottomBorder, null, table.TableLayoutContentData.Backward[nextRow, 0], 0));
            for (i = 1; i < columnCount; i++) {
                borderCells[rowCount, i] = new BorderCell(new Position(topLeft.X + table.TableLayoutContentData.Samples[i], y), mergeBorders(borderCells[rowCount, i - 1].RightBorder, borderCells[rowCount - 1, i].BottomBorder, null, table.TableLayoutContentData.Backward[nextRow, i], 0));
            }
            borderCells[rowCount, columnCount] = new BorderCell(new Position(topLeft.X + table.TableLayoutContentData.Samples[columnCount] + dxmax, y), mergeBorders(borderCells[rowCount, columnCount - 1].RightBorder, borderCells[rowCount - 1, columnCount].BottomBorder, null, null, 0));
            // The whole merged grid is painted in one call before any per-cell borders.
            BorderCell.Paint(borderCells, Span, Canvas.Source);
            // Each section passes its own height source, and rowBase gives the table row at which
            // that section starts.
            PlaceCellHandler placeCell;
            if (table.WidthMode == Dalronia.Formatting.Contents.TableContent.LayoutMode.Fixed) {
                placeCell = PaintMergedCellBorders;
            }
            else {
                placeCell = PaintSpanBorders;
            }
            y = topLeft.Y;
            int rowBase = 0;
            Position position;
            if (table.HeaderRows > 0) {
                // A spanning cell is passed only from its top-left slot; position marks the
                // top-left of the current row.
                for (i = 0; i < table.HeaderRows; i++) {
                     position = new Position(topLeft.X, y);
                    for (int col = 0; col < table.Columns; col++) {
                        Dalronia.Formatting.Contents.TableContent.Cell cell = table.GetHeadCell(i, col);
                        if (cell != null && cell.Row == i && cell.Column == col) {
                            placeCell(cell, rowBase, table.TableLayoutContentData.StartAnchor, position);
                        }
                    }
                    y -= table.TableLayoutContentData.StartAnchor.GetHeight(i);
                }
            }
            rowBase = table.HeaderRows;
            // Body rows are indexed in table terms from grid.FirstRow, with rowBase after the
            // header rows.
            for (i = grid.FirstRow; i < grid.FirstRow + grid.RowCount; i++) {
                 position = new Position(topLeft.X, y);
                for (int col = 0; col < table.Columns; col++) {
                    Dalronia.Formatting.Contents.TableContent.Cell cell = table[i, col];
                    if (cell != null && cell.Row == i && cell.Column == col) {
                        placeCell(cell, rowBase, FormatState, position);
                    }
                }
                y -= FormatState.GetHeight(i);
            }
            // Footer cells are looked up by footer-relative row, with rowBase after the header and
            // all body rows.
            rowBase = table.HeaderRows + table.BodyRows;
            if (table.FooterRows > 0) {
                for (i = 0; i < table.FooterRows; i++) {
                     position = new Position(topLeft.X, y);
                    for (int col = 0; col < table.Columns; col++) {
                        Dalronia.Formatting.Contents.TableContent.Cell cell = table.GetFootCell(i, col);
                        if (cell != null && cell.Row == i && cell.Column == col) {
                            placeCell(cell, rowBase, table.TableLayoutContentData.EndAnchor, position);
                        }
                    }
                    y -= table.TableLayoutContentData.EndAnchor.GetHeight(i);
                }
            }
        }
    }
}
