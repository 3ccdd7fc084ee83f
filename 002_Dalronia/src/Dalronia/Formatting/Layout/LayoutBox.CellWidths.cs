/*
 * Sizes table columns and measures text runs for line fitting inside a layout box.
 * CollectCellWidths merges each cell's minimum and maximum widths into per-column arrays and
 * spreads spanning cells over their columns. DistributeWidth takes such minima and maxima,
 * together with absolute or relative widths given on cells and column slots, and writes final
 * column widths to widthArray. The text members keep state in the box's data store (cached spacing
 * and text layout) and in a BorderContext: PrintUnitData adds each character's width to a pending
 * MetricNode, PrintSecond commits that node into the committed extent, and PrintFirst checks for
 * overflow, then tries hyphenating or rewinding the run.
 */
using System;
using System.Collections.Generic;
using Dalronia.Fonts;
using Dalronia.Formatting.Contents;
using Dalronia.CodeMarkers;
using Dalronia.Text;

namespace Dalronia.Formatting.Layout
{
	using Buffer = Dalronia.CodeMarkers.TrackedAttribute;
	using Sentinels = Dalronia.TextData;
	using Include = Dalronia.CodeMarkers.UntrackedAttribute;
	using TextSpan = Dalronia.Text.TextSpan;
	using WidthMode = Dalronia.Formatting.FormatOption;
	using TableContent = Dalronia.Formatting.Contents.Fo.TableContent;
	using GlyphMetrics = Dalronia.Fonts.GlyphLayout;
	using Unicode = Dalronia.Text.Unicode;
    internal partial class LayoutBox : FormatNode.AreaBase
    {
        /// <summary>
        /// Works in phases on one ColumnState per column. First the minima are shrunk to fit
        /// limitWidth when that is allowed. Then cell widths, and after them column slot widths,
        /// set each column's Maximum and flags. Last, the room left in tableExpandedWidth is
        /// divided. widthArray must hold table.Columns entries and receives the result;
        /// minWidthArray is also scaled in place when the table shrinks. For percent columns
        /// Maximum holds a fraction of the table width, not a length, so its meaning depends on
        /// IsPercent.
        /// </summary>
        protected void DistributeWidth(TableContent table, List<TableContent.TableCell> cellParameterList,
                      double[] widthArray, double limitWidth, double[] minimalWidthArray, double tableExpandedWidth,
                      bool expandHorizontal, double[] minWidthArray, double[] maxWidthArray, WidthMode widthMode)
        {
            // Keeps the full table width. tableExpandedWidth is later reduced by the minima, and
            // the final division reads this saved value as available.
            double width = tableExpandedWidth;
            double totalWidth = 0;

            for (int i = 0; i < minWidthArray.Length; i++)
                totalWidth += minWidthArray[i];

            // Only a Shrinkable table with a positive limit scales its minima. Example: minima 60
            // and 40 against a limit of 80 give a factor of 0.8, so 48 and 32, and totalWidth
            // becomes 80.
            if (totalWidth > limitWidth && table.WidthType == TableContent.ColumnWidthMode.Shrinkable && limitWidth > 0)
            {
                for (int i = 0; i < minWidthArray.Length; i++)
                    minWidthArray[i] *= limitWidth / totalWidth;
                totalWidth = limitWidth;
            }

            // IsStar marks columns that some cell has already given a width, and later even shares
            // skip them. IsPercent means Maximum is a fraction of the table width.
            ColumnState[] cellDatas = new ColumnState[table.Columns];
            for (int i = 0; i < cellDatas.Length; i++)
                cellDatas[i] = new ColumnState { Minimum = minWidthArray[i] };

            // Collects columns whose single-column absolute width came out below their minimum.
            // They are raised after all cells have been seen.
            List<int> directIndexes = new List<int>(cellDatas.Length);

            foreach (TableContent.TableCell item in cellParameterList)
            {
                double rowWidth, rowExpWidth;
                // TryGetLength yields an absolute part and a relative part that is multiplied by
                // the table width, with NaN for a part that is not given.
                if (TryGetLength(item.Width, out rowWidth, out rowExpWidth))
                {
                    // When both parts are given, a horizontally expanding table keeps only the
                    // relative part; otherwise the relative part is folded into a length. Example:
                    // 10 plus 0.2 of a table 500 wide gives 110.
                    if (!double.IsNaN(rowWidth) && !double.IsNaN(rowExpWidth))
                    {
                        if (expandHorizontal)
                        {
                            rowWidth = double.NaN;
                        }
                        else
                        {
                            rowWidth += rowExpWidth * tableExpandedWidth;
                            rowExpWidth = double.NaN;
                        }
                    }

                    if (!double.IsNaN(rowExpWidth))
                    {
                        // A single-column fraction keeps the largest fraction any cell gives that
                        // column. The first fraction replaces whatever length Maximum held before.
                        if (item.ColSpan == 1)
                        {
                            if (cellDatas[item.Column].IsPercent) cellDatas[item.Column].Maximum = Math.Max(cellDatas[item.Column].Maximum, rowExpWidth);
                            else
                            {
                                cellDatas[item.Column].Maximum = rowExpWidth;
                                cellDatas[item.Column].IsPercent = true;
                            }
                        }
                        else
                        {
                            // notNullCount counts spanned columns that have no fraction yet;
                            // width_summ_notNull sums the fractions already set on the others.
                            int notNullCount = 0;
                            double width_summ_notNull = 0;
                            for (int col = item.Column; col < item.Column + item.ColSpan; col++)
                            {
                                if (!cellDatas[col].IsPercent) notNullCount++;
                                else width_summ_notNull += cellDatas[col].Maximum;
                            }

                            // Only the part of the span's fraction beyond what its columns already
                            // claim is handed out.
                            double summary_calc_null = rowExpWidth - width_summ_notNull;

                            if (summary_calc_null > 0)
                            {
                                // Example: a span of 3 at 0.5 over one column at 0.2 leaves 0.3.
                                // With two columns lacking a fraction, each of them gets 0.15 and
                                // becomes a percent column. When all spanned columns already have
                                // fractions, the 0.3 is split evenly over all three.
                                if (notNullCount == 0)
                                {
                                    for (int col = item.Column; col < item.Column + item.ColSpan; col++)
                                        cellDatas[col].Maximum += summary_calc_null / item.ColSpan;
                                }
                                else
                                {
                                    for (int col = item.Column; col < item.Column + item.ColSpan; col++)
                                        if (!cellDatas[col].IsPercent)
                                        {
                                            cellDatas[col].Maximum = summary_calc_null / notNullCount;
                                            cellDatas[col].IsStar = true;
                                            cellDatas[col].IsPercent = true;
                                        }
                                }
                            }
                        }
                    }
                    else if (item.ColSpan == 1)
                    {
                        // An absolute width never overrides a fraction already set on the column;
                        // it can only raise a length maximum.
                        if (!cellDatas[item.Column].IsPercent)
                        {
                            cellDatas[item.Column].Maximum = Math.Max(cellDatas[item.Column].Maximum, rowWidth);

                            // The minimum may exceed this width. Such columns are listed once, for
                            // the repair after the loop.
                            if (cellDatas[item.Column].Minimum > cellDatas[item.Column].Maximum && !directIndexes.Contains(item.Column))
                                directIndexes.Add(item.Column);
                        }
                    }
                    else
                    {
                        // A spanning absolute width subtracts the maxima already assigned to the
                        // spanned columns. Only the excess is spread out, and any percent column
                        // in the span ends the processing of this cell; later cells still apply.
                        int directCount = 0;
                        bool exists = false;
                        for (int col = item.Column; col < item.Column + item.ColSpan; col++)
                        {
                            if (cellDatas[col].IsPercent)
                            {
                                exists = true;
                                break;
                            }

                            // rowWidth becomes the part of the spanning width that the spanned
                            // columns' maxima do not already cover.
                            rowWidth -= cellDatas[col].Maximum;

                            if (!cellDatas[col].IsStar)
                                directCount++;
                        }

                        // Flags the first column, then skips the common flagging below and goes on
                        // to the next cell.
                        if (exists)
                        {
                            cellDatas[item.Column].IsStar = true;
                            continue;
                        }

                        if (rowWidth > 0)
                        {
                            if (directCount > 0)
                            {
                                // This first pass pins any column whose even share would fall
                                // below its minimum at that minimum and takes it out of the share.
                                // Example: 200 over two free columns with minima 150 and 20 pins
                                // the first at 150, and the remaining 50 is added to the second's
                                // maximum in the next loop.
                                for (int col = item.Column; col < item.Column + item.ColSpan; col++)
                                    if (!cellDatas[col].IsStar && rowWidth > 0 && directCount > 0 && rowWidth / directCount < cellDatas[col].Minimum)
                                    {
                                        cellDatas[col].Maximum = cellDatas[col].Minimum;
                                        cellDatas[col].IsStar = true;
                                        rowWidth -= cellDatas[col].Minimum;
                                        directCount--;
                                    }

                                // The rest is split evenly over the unpinned columns, which are
                                // then flagged as set.
                                if (rowWidth > 0 && directCount > 0)
                                {
                                    for (int col = item.Column; col < item.Column + item.ColSpan; col++)
                                        if (!cellDatas[col].IsStar)
                                        {
                                            cellDatas[col].Maximum += rowWidth / directCount;
                                            cellDatas[col].IsStar = true;
                                        }
                                }
                            }
                            else
                            {
                                // When every spanned column is already set, the excess is still
                                // spread evenly over all of them.
                                for (int col = item.Column; col < item.Column + item.ColSpan; col++)
                                    cellDatas[col].Maximum += rowWidth / item.ColSpan;
                            }
                        }
                    }

                    // Only the cell's first column is flagged here, whatever the cell's span.
                    cellDatas[item.Column].IsStar = true;
                }
                else if (!cellDatas[item.Column].IsStar)
                {
                    // A cell without a usable width fills up to the maximum recorded for its
                    // span's last column, or for the array's last entry otherwise. Only the part
                    // above the spanned maxima is shared out.
                    int countUndefinedCell = 0;

                    // помещаем ячейку в свободное место
                    double notPlacedRowWidth = item.Column + item.ColSpan < maxWidthArray.Length ?
                        maxWidthArray[item.Column + item.ColSpan - 1] :
                        maxWidthArray[maxWidthArray.Length - 1];

                    for (int col = item.Column; col < item.Column + item.ColSpan; col++)
                    {
                        notPlacedRowWidth -= cellDatas[col].Maximum;
                        if (!cellDatas[col].IsStar)
                            countUndefinedCell++;
                    }

                    if (notPlacedRowWidth > 0)
                    {
                        // Columns not yet set take the remainder in equal parts. If all of them
                        // are set, the remainder is split over the whole span.
                        if (countUndefinedCell > 0)
                        {
                            for (int col = item.Column; col < item.Column + item.ColSpan; col++)
                                if (!cellDatas[col].IsStar)
                                    cellDatas[col].Maximum += notPlacedRowWidth / countUndefinedCell;
                        }
                        else
                        {
                            for (int col = item.Column; col < item.Column + item.ColSpan; col++)
                                cellDatas[col].Maximum += notPlacedRowWidth / item.ColSpan;
                        }
                    }
                }
            }

            // Raises listed columns that are still length columns to their minimum. The raise is
            // added to totalWidth, so the leftover computed below shrinks by the same amount.
            foreach (int index in directIndexes)
            {
                if (!cellDatas[index].IsPercent && cellDatas[index].IsStar && cellDatas[index].Minimum > cellDatas[index].Maximum)
                {
                    totalWidth += cellDatas[index].Minimum - cellDatas[index].Maximum;
                    cellDatas[index].Maximum = cellDatas[index].Minimum;
                }
            }

            // Column slot widths are applied after all cells, and only for slots that span one
            // column.
            for (int column = 0; column < table.Columns; column++)
            {
                TableContent.CellSlot slot = table.CellParametersArray[column];
                double slotWidth, slotExpWidth;
                if (slot != null && slot.ColSpan == 1 && TryGetLength(slot.Width, out slotWidth, out slotExpWidth))
                {
                    if (!double.IsNaN(slotWidth) && !double.IsNaN(slotExpWidth))
                    {
                        if (expandHorizontal)
                        {
                            slotWidth = double.NaN;
                        }
                        else
                        {
                            slotWidth += slotExpWidth * tableExpandedWidth;
                            slotExpWidth = double.NaN;
                        }
                    }

                    // An absolute slot width replaces the maximum when no cell has set the column
                    // and the width is positive; otherwise it can only raise the maximum. A slot
                    // fraction is merged the same way as a cell fraction.
                    if (double.IsNaN(slotExpWidth) && !cellDatas[column].IsPercent)
                    {
                        if (!cellDatas[column].IsStar && slotWidth > 0)
                            cellDatas[column].Maximum = slotWidth;
                        else
                            cellDatas[column].Maximum = Math.Max(cellDatas[column].Maximum, slotWidth);
                    }
                    else if (!double.IsNaN(slotExpWidth))
                    {
                        if (cellDatas[column].IsPercent)
                            cellDatas[column].Maximum = Math.Max(cellDatas[column].Maximum, slotExpWidth);
                        else
                        {
                            cellDatas[column].Maximum = slotExpWidth;
                            cellDatas[column].IsPercent = true;
                        }
                    }
                }
            }

            // делиение остаток ширины таблицы по ячейкам.
            tableExpandedWidth -= totalWidth;
            // Snaps rounding noise within 0.0001 of zero, so a table whose minima fill it exactly
            // is not treated as overfull.
            if (Math.Abs(tableExpandedWidth) < 0.0001)
                tableExpandedWidth = 0;

            // When the minima do not fit, every column gets its minimum and no fraction or maximum
            // is honored.
            if (tableExpandedWidth < 0)
            {
                for (int i = 0; i < cellDatas.Length; i++)
                    widthArray[i] = cellDatas[i].Minimum;
                return;
            }

            double percentSum = 0;
            double fixedWidth = 0;
            double freeMaximum = 0;

            // Works on clones so that the trimming below leaves cellDatas unchanged; its original
            // fractions keep feeding percentSum.
            ColumnState[] tempCalc = new ColumnState[cellDatas.Length];
            for (int i = 0; i < cellDatas.Length; i++)
                tempCalc[i] = cellDatas[i].Clone();

            for (int i = 0; i < tempCalc.Length; i++)
            {
                if (tempCalc[i].IsPercent)
                {
                    // Fractions are used in column order until they reach 1. The column that
                    // crosses 1 is trimmed to the remainder, and later percent columns fall back
                    // to their minimum as fixed columns. Example: 0.6, 0.5 and 0.3 give 0.6, 0.4
                    // and a fixed third column, while percentSum ends at 1.1.
                    if (percentSum < 1 && percentSum + tempCalc[i].Maximum >= 1)
                        tempCalc[i].Maximum -= percentSum + tempCalc[i].Maximum - 1;
                    else if (percentSum >= 1)
                    {
                        tempCalc[i].Maximum = tempCalc[i].Minimum;
                        tempCalc[i].IsPercent = false;
                        widthArray[i] = tempCalc[i].Minimum;
                        fixedWidth += tempCalc[i].Minimum;
                    }

                    // Adds the untrimmed fraction, so percentSum stays at or above 1 once any
                    // column has crossed it.
                    percentSum += cellDatas[i].Maximum;
                }
                else
                {
                    // Length columns start at their minimum. freeMaximum gathers their maxima for
                    // the expanding case.
                    widthArray[i] = tempCalc[i].Minimum;
                    fixedWidth += tempCalc[i].Minimum;
                    freeMaximum += tempCalc[i].Maximum;
                }
            }

            // With no fixed width, fraction or maximum there is nothing to divide, and widthArray
            // keeps what the loop wrote.
            if (fixedWidth == 0 && percentSum == 0 && freeMaximum == 0)
                return;

            double available = width;

            // Here the fractions claim all the room left after the fixed columns. A column whose
            // share is below its minimum is fixed at that minimum and its fraction removed.
            // Example: 500 available, 100 fixed, fractions 0.5 and 0.5 with minima 50 and 250: the
            // second gets 250, which leaves 150 for the first at 0.5/0.5, so 150.
            if (percentSum >= 1)
            {
                percentSum = 1;
                tableExpandedWidth = available - fixedWidth;

                bool isOut = false;
                for (int i = 0; i < tempCalc.Length; i++)
                {
                    if (!tempCalc[i].IsPercent)
                        continue;

                    if (tableExpandedWidth * tempCalc[i].Maximum >= tempCalc[i].Minimum)
                    {
                        widthArray[i] = tableExpandedWidth * tempCalc[i].Maximum;
                        continue;
                    }

                    widthArray[i] = tempCalc[i].Minimum;
                    tableExpandedWidth -= tempCalc[i].Minimum;
                    tempCalc[i].IsPercent = false;
                    isOut = true;
                    percentSum -= tempCalc[i].Maximum;
                }

                // Recomputes the shares of the remaining percent columns against the room and
                // fraction left. If no column was fixed, the first-pass shares stand.
                if (isOut)
                {
                    for (int i = 0; i < tempCalc.Length; i++)
                        if (tempCalc[i].IsPercent && percentSum != 0)
                            widthArray[i] = tableExpandedWidth * tempCalc[i].Maximum / percentSum;
                    return;
                }
            }
            else
            {
                bool isComplite = false;

                if (expandHorizontal)
                {
                    // minRate is the table width at which the length columns get exactly their
                    // maxima in the room the fractions leave. It is raised so that every percent
                    // column reaches its minimum. Example: maxima summing 120 with fractions
                    // summing 0.4 give 200, so a 0.4 column gets 80.
                    double minRate = freeMaximum / (1 - percentSum);

                    for (int i = 0; i < tempCalc.Length; i++)
                        if (tempCalc[i].Maximum > 0 && tempCalc[i].IsPercent && tempCalc[i].Minimum / tempCalc[i].Maximum > minRate)
                            minRate = tempCalc[i].Minimum / tempCalc[i].Maximum;

                    // The table is laid out at minRate, which may be narrower than available, only
                    // when minRate fits.
                    if (minRate <= available)
                    {
                        for (int i = 0; i < tempCalc.Length; i++)
                            if (tempCalc[i].IsPercent)
                                widthArray[i] = tempCalc[i].Maximum * minRate;
                            else
                                widthArray[i] = tempCalc[i].Maximum;

                        isComplite = true;
                    }
                }

                if (!isComplite)
                {
                    // Otherwise fractions are taken of the whole available width, not of what the
                    // fixed columns leave.
                    tableExpandedWidth = available;
                    double percentWidth = 0;
                    double usedWidth = 0;
                    double maximumSum = 0;
                    double freeMaximumSum = 0;
                    bool isOut = false;

                    for (int i = 0; i < tempCalc.Length; i++)
                    {
                        if (tempCalc[i].IsPercent)
                        {
                            // A percent column whose share falls below its minimum becomes a fixed
                            // column at that minimum, and its fraction is removed from percentSum.
                            if (tableExpandedWidth * tempCalc[i].Maximum >= tempCalc[i].Minimum)
                            {
                                widthArray[i] = tableExpandedWidth * tempCalc[i].Maximum;
                                percentWidth += widthArray[i];
                            }
                            else
                            {
                                widthArray[i] = tempCalc[i].Minimum;
                                tempCalc[i].IsPercent = false;
                                percentSum -= tempCalc[i].Maximum;
                                tempCalc[i].Maximum = tempCalc[i].Minimum;
                                isOut = true;
                                usedWidth += widthArray[i];
                                maximumSum += widthArray[i];
                            }
                        }
                        else
                        {
                            // freeMaximumSum gathers the maxima of length columns that no explicit
                            // width has set. When all maxima fit, only these columns grow.
                            widthArray[i] = tempCalc[i].Minimum;
                            usedWidth += widthArray[i];
                            maximumSum += tempCalc[i].Maximum;
                            if (!tempCalc[i].IsStar)
                                freeMaximumSum += tempCalc[i].Maximum;
                        }
                    }

                    // If fixing some percent columns made the total overflow, the remaining
                    // percent columns divide what the fixed widths leave, by their fractions
                    // relative to percentSum.
                    if (isOut && percentWidth + usedWidth > tableExpandedWidth)
                    {
                        tableExpandedWidth -= usedWidth;
                        if (percentSum > 0)
                        {
                            for (int i = 0; i < tempCalc.Length; i++)
                                if (tempCalc[i].IsPercent)
                                    widthArray[i] = tableExpandedWidth * tempCalc[i].Maximum / percentSum;
                        }
                        isComplite = true;
                    }
                    else
                        tableExpandedWidth -= percentWidth;

                    if (!isComplite)
                    {
                        // The 0.01 margin treats maxima that nearly fit as fitting.
                        if (maximumSum > tableExpandedWidth + 0.01)
                        {
                            // Each length column gets its minimum plus the same share of its
                            // range. Example: 300 left, with columns running 50 to 150 and 50 to
                            // 250: share 200 over range 300 gives about 116.67 and 183.33.
                            double share = tableExpandedWidth - usedWidth;
                            double range = maximumSum - usedWidth;

                            if (range > 0)
                            {
                                for (int i = 0; i < tempCalc.Length; i++)
                                    if (!tempCalc[i].IsPercent)
                                    {
                                        double extra = tempCalc[i].Maximum - tempCalc[i].Minimum;
                                        widthArray[i] = tempCalc[i].Minimum + extra * share / range;
                                    }
                            }
                        }
                        else
                        {
                            // The room left after all maxima is added to columns in proportion to
                            // their widths.
                            double rest = tableExpandedWidth - maximumSum;

                            for (int i = 0; i < tempCalc.Length; i++)
                            {
                                // With no length maxima at all, percent columns absorb the rest by
                                // their share of percentWidth.
                                if (maximumSum == 0)
                                {
                                    double extra = percentWidth > 0 ? rest * widthArray[i] / percentWidth : 0;
                                    widthArray[i] += extra;
                                }
                                else if (!tempCalc[i].IsPercent)
                                {
                                    widthArray[i] = tempCalc[i].Maximum;
                                    // If every length column was set explicitly, all of them grow
                                    // by their maximum over maximumSum; otherwise only unset
                                    // columns grow. Example: a rest of 60 with unset maxima 100
                                    // and 200 adds 20 and 40.
                                    if (freeMaximumSum == 0)
                                    {
                                        if (maximumSum > 0)
                                            widthArray[i] += rest * widthArray[i] / maximumSum;
                                    }
                                    else if (!tempCalc[i].IsStar && freeMaximumSum > 0)
                                        widthArray[i] += rest * widthArray[i] / freeMaximumSum;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Merges cell minima and maxima into the per-column arrays in list order, so a spanning
        /// cell only sees what earlier cells have contributed. A single-column cell raises its
        /// column to the larger value. A spanning cell adds only the amount by which it exceeds the
        /// sums over its columns, and preferredWidthArray is only read, to weight that amount.
        /// </summary>
        private static void CollectCellWidths(List<TableContent.TableCell> cellParameterList, double[] preferredWidthArray, double[] minWidthArray, double[] maxWidthArray)
        {
            foreach (TableContent.TableCell item in cellParameterList)
            {
                double maxWidth = item.MaxWidth;
                double minWidth = item.MinWidth;

                if (item.ColSpan == 1)
                {
                    maxWidthArray[item.Column] = Math.Max(maxWidthArray[item.Column], maxWidth);
                    minWidthArray[item.Column] = Math.Max(minWidthArray[item.Column], minWidth);
                }
                else
                {
                    double maxSumm = 0;
                    double minSumm = 0;
                    double preferredSumm = 0;
                    bool proportional = true;

                    for (int col = item.Column; col < item.Column + item.ColSpan; col++)
                    {
                        maxSumm += maxWidthArray[col];
                        minSumm += minWidthArray[col];
                        preferredSumm += preferredWidthArray[col];
                        // The negated comparison also clears proportional when either value is
                        // NaN.
                        if (!(preferredWidthArray[col] >= minWidthArray[col]))
                            proportional = false;
                    }

                    // Without usable preferred widths the excess is split evenly. Example: a
                    // maximum of 300 over columns with maxima 100 and 80 adds 60 to each.
                    if (!proportional || preferredSumm == 0 || preferredSumm == minSumm)
                    {
                        double extra = maxWidth - maxSumm;
                        if (extra > 0)
                        {
                            for (int col = item.Column; col < item.Column + item.ColSpan; col++)
                                maxWidthArray[col] += extra / item.ColSpan;
                        }

                        extra = minWidth - minSumm;
                        if (extra > 0)
                        {
                            for (int col = item.Column; col < item.Column + item.ColSpan; col++)
                                minWidthArray[col] += extra / item.ColSpan;
                        }
                    }
                    else
                    {
                        // Otherwise each column gets the excess in proportion to how far its
                        // preferred width lies above its minimum. Maxima are handled first, so
                        // both passes weight by the minima from before this cell. Example: a
                        // minimum of 300 over minima 50 and 50, with preferred 150 and 250, adds
                        // about 66.67 and 133.33.
                        if (maxWidth > maxSumm)
                        {
                            for (int col = item.Column; col < item.Column + item.ColSpan; col++)
                                maxWidthArray[col] += Math.Max(0, (maxWidth - maxSumm) * (preferredWidthArray[col] - minWidthArray[col]) / (preferredSumm - minSumm));
                        }

                        if (minWidth > minSumm)
                        {
                            for (int col = item.Column; col < item.Column + item.ColSpan; col++)
                                minWidthArray[col] += Math.Max(0, (minWidth - minSumm) * (preferredWidthArray[col] - minWidthArray[col]) / (preferredSumm - minSumm));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Kept in the box's data store under its own key, and null until set.
        /// </summary>
        [Include]
        protected internal virtual CellStyle CurrentSegment
        {
            get
            {
                return GetData<CellStyle>(DataKeys.CurrentSegment, null);
            }
            set
            {
                SetData<CellStyle>(DataKeys.CurrentSegment, value);
            }
        }

        /// <summary>
        /// Caches the spacing that PrintUnitData builds at the first space it meets; later spaces
        /// reuse it.
        /// </summary>
        [Include]
        protected internal virtual Sentinels LeadingBorder
        {
            get
            {
                return GetData<Sentinels>(DataKeys.LeadingBorder, null);
            }
            set
            {
                SetData<Sentinels>(DataKeys.LeadingBorder, value);
            }
        }

        /// <summary>
        /// Kept in the data store like LeadingBorder, and null until set.
        /// </summary>
        [Include]
        protected internal virtual Sentinels TrailingBorder
        {
            get
            {
                return GetData<Sentinels>(DataKeys.TrailingBorder, null);
            }
            set
            {
                SetData<Sentinels>(DataKeys.TrailingBorder, value);
            }
        }

        /// <summary>
        /// Holds the layout that GetTextLayout builds once and then returns.
        /// </summary>
        [Include]
        protected internal virtual TextSpan TextLayout
        {
            get
            {
                return GetData<TextSpan>(DataKeys.TextLayout, null);
            }
            set
            {
                SetData<TextSpan>(DataKeys.TextLayout, value);
            }
        }

        [Buffer]
        protected internal virtual Sentinels CreateSpacing()
        {
            return Sentinels.Empty;
        }

        protected internal virtual Sentinels.Data CreateSpacingData(double width)
        {
            return new Sentinels.Data(width, width, Container.Offsets.content.GetSide(Edges.End), int.MaxValue);
        }

        [Buffer]
        protected internal virtual Sentinels CreateAlignedSpacing(double width)
        {
            // Start and center alignment put the spacing on the trailing side only, end alignment
            // on the leading side only, and any other variant on both sides.
            bool leading, trailing;
            switch (Content2.Layout.Variant)
            {
                case TextAlignment2.Start2:
                case TextAlignment2.Center2:
                    leading = false;
                    trailing = true;
                    break;
                case TextAlignment2.End2:
                    leading = true;
                    trailing = false;
                    break;
                default:
                    leading = true;
                    trailing = true;
                    break;
            }

            // When this box's End edge differs from the nearest block parent's, the two flags are
            // swapped.
            if (Edges.End != FindBlockParent().Edges.End)
            {
                bool swap = leading;
                leading = trailing;
                trailing = swap;
            }

            return Sentinels.Create(CreateSpacingData(width), leading, trailing);
        }

        [Buffer]
        protected internal virtual TextSpan GetTextLayout()
        {
            // Built once and cached in TextLayout, so later calls get the same instance, with the
            // bounds taken at the first call.
            TextSpan layout = TextLayout;
            if (layout == null)
            {
                CharacterGroup bounds = Content2.Layout.Paint;
                TextLayout = layout = new TextSpan(2, 2, bounds);
            }
            return layout;
        }

        protected internal virtual void ApplyColorStyle()
        {
            // The base version sets a black fill on Publisher.Source.
            Publisher.Source.SetFillColor(Dalronia.Drawing.Colors.Colors.Black);
        }

        protected internal virtual double[] GetColorComponents()
        {
            // Returns a new array of three zeros on each call.
            double[] array = new double[3];
            for (int i = 0; i < 3; i++) array[i] = 0;

            return array;
        }

        /// <summary>
        /// Adds the width of the current character, element.Direction, to the pending Offset node,
        /// creating the node when needed. A space goes in as the cached spacing wrapped in
        /// element.Parent entries. Any other glyph goes in as a plain length that also accumulates
        /// in DefaultScratch. When the character carries Hyphenate and HasLeft is set, a node
        /// holding a hyphen's width is appended; otherwise that node is dropped.
        /// </summary>
        protected internal void PrintUnitData([Buffer] BorderContext element)
        {
            if (element.Direction.Glyph != null)
            {
                if (element.Offset == null)
                    element.Offset = new MetricNode();
                // Character code 32 is the space. ScratchValueD keeps the largest DefaultScratch
                // seen at a space, which is the widest run of other glyphs between spaces, and the
                // run then restarts at zero.
                if (element.Direction.CharCode == 32)
                {
                    if (ScratchValueD < DefaultScratch)
                        ScratchValueD = DefaultScratch;

                    DefaultScratch = 0;

                    // The space node is built once per element. Target comes from LeadingBorder,
                    // or is created from this space's scaled width, which is also stored in
                    // ScratchValueC. Later spaces in the box reuse that spacing even at another
                    // font size.
                    if (element.Source == null)
                    {
                        element.Target = LeadingBorder;
                        if (element.Target == null)
                        {
                            LeadingBorder = element.Target = CreateAlignedSpacing(ScratchValueC = element.Anchor.FontSize * element.Scale * element.Direction.Glyph.Width(element.Marker));
                        }
                        element.Source = Sentinels.Combine(element.Parent, Sentinels.Combine(element.Target, element.Parent));
                    }
                    // With letter spacing the pieces are added one by one, so the extra amount of
                    // font size times letter spacing sits between Target and the closing Parent
                    // and carries Target's negation flag.
                    if (element.Anchor.LetterSpacing != 0)
                    {
                        element.Offset.Add(element.Parent, false);
                        element.Offset.Add(element.Target, false);
                        element.Offset.Add(element.Anchor.FontSize * element.Anchor.LetterSpacing, element.Target.IsNegated);
                        element.Offset.Add(element.Parent, false);
                    }
                    else element.Offset.Add(element.Source, false);
                }
                else
                {
                    // Example: font size 10, scale 1, glyph width 0.5 and letter spacing 0.05 give
                    // 10 × 0.55 = 5.5.
                    double r = element.Anchor.FontSize * element.Scale * (element.Direction.Glyph.Width(element.Marker) + element.Anchor.LetterSpacing);
                    element.Offset.Add(element.Parent, false);
                    element.Offset.Add(r, false);
                    element.Offset.Add(element.Parent, false);
                    DefaultScratch += r;
                }
            }

            double y;
            Font f;
            GlyphMetrics m;
            // Hyphenation adds the width of hyphen-minus (code 45), taken from a font chosen for
            // the layout's family, weight, style and size.
            if ((element.Direction.Flags & TextOptions.Hyphenate) != 0 && element.HasLeft)
            {
                // The Padding node is built once per element and closed, so later characters reuse
                // it.
                if (element.Padding == null)
                {
                    element.Padding = new MetricNode();
                    element.Padding.Add(element.Parent, false);
                    f = Publisher.Factory.Resources.Resolver.ChooseFont(new FontSpec(Content2.Layout.FontDescriptor.Families, Content2.Layout.FontDescriptor.Weight, Content2.Layout.FontDescriptor.Style, Content2.Layout.FontDescriptor.Size, FontWidth.Normal, FontQuality.Normal, false), 45, out y);
                    m = f.GetGlyphCell(f.Encoding.GetCodeByUnicode(45));
                    element.Padding.Add(element.Anchor.FontSize * element.Scale * m.Width(element.Marker), false);
                    element.Padding.Add(element.Parent, false);
                    element.Padding.Close();
                }
                // The return keeps Padding; only a character without the flag, or one seen while
                // HasLeft is unset, clears it.
                if (element.Offset != null)
                {
                    element.Offset.Add(element.Padding, false);
                    return;
                }
            }
            else element.Padding = null;
        }

        /// <summary>
        /// Returns false when the element is disabled or its content fits. Otherwise it tries
        /// hyphenation, then a rewind, and finally marks the element visible but disabled; each of
        /// these outcomes returns true.
        /// </summary>
        protected internal bool PrintFirst([Buffer] BorderContext element)
        {
            if (element.Container.Spec.Disabled)
                return false;

            // Container.Content is rebuilt from the committed Extent followed by the pending
            // Offset before the solver is asked, so the overflow test sees both.
            element.Container.Content = new MetricNode();

            if (element.Extent != null)
                element.Container.Content.Add(element.Extent, false);

            if (element.Offset != null)
                element.Container.Content.Add(element.Offset, false);

            if (!element.Style.Solver.IsOverfull)
                return false;

            // PrintTempOperator sets HasLeft, so hyphenation is tried only once per element.
            if (PrintTempOperator(element))
                return true;

            if (TryPrintTextResult(element))
                return true;

            // Neither fallback applied, so the element is left visible and disabled.
            element.IsVisible2 = true;
            element.Enabled = false;
            return true;
        }

        /// <summary>
        /// Runs only before hyphenation has been done (HasLeft unset) and only when HasTop is set.
        /// It hyphenates the text between the last committed position and the anchor, moves the
        /// anchor back to that position and discards the pending widths. Characters read again
        /// afterwards see HasLeft set and take the hyphen branch of PrintUnitData.
        /// </summary>
        protected internal bool PrintTempOperator([Buffer] BorderContext element)
        {
            if (element.HasLeft)
                return false;

            if (!element.HasTop)
                return false;

            // An empty range (a flush at the line's end) has nothing to hyphenate, as TrackLines and the twin's Unicode.Prepare skip it.
            if ((element.Label ?? element.Origin).Index != element.Anchor.Index)
            Unicode.HyphenateRun(new TextRange(element.Label ?? element.Origin, element.Anchor), GetTextLayout(), Content2.Context.lineBreaker,
                                 Publisher.Factory, Content2.Layout);

            // Label holds the last committed position; Origin is used when nothing has been
            // committed.
            element.Anchor.SetPosition(element.Label ?? element.Origin);
            element.Offset = null;
            element.HasLeft = true;
            return true;
        }

        /// <summary>
        /// Rewinds measured text, and only before HasBottom or HasRight is set.
        /// </summary>
        protected internal bool TryPrintTextResult([Buffer] BorderContext element)
        {
            if (element.HasBottom || element.HasRight)
                return false;

            // Needs exactly one of Extent and Offset; with neither or both it declines.
            if (element.Extent == null && element.Offset == null)
                return false;

            if (element.Extent != null && element.Offset != null)
                return false;

            if (element.Extent == null)
            {
                // Nothing of this run is committed: the line breaks at a point before the run when
                // the solver holds one, and the run's first word is split between letters only when not.
                if (element.Style.Solver.Stop)
                    return false;
                // Rewinds to the last committed position and drops the pending widths.
                element.Anchor.SetPosition(element.Label ?? element.Origin);
                element.Offset = null;
            }
            else
            {
                // Span is the committed extent from before PrintSecond's latest commit, and
                // Caption is its end position. This undoes that one commit and replays the
                // characters from there up to Limit into a new Offset. HasBottom stays unset and
                // false is returned.
                if (element.Span != null)
                {
                    TextCursor.Set(ref element.Label, element.Caption ?? element.Origin.Clone());
                    element.Extent = element.Span;
                    element.Anchor.SetPosition(element.Label);
                    element.Span = null;
                    element.Caption = null;
                    while (element.Anchor.MoveNext(element.Limit, 65535))
                    {
                        element.Direction = element.Anchor.Current;

                        PrintUnitData(element);
                    }

                    return false;
                }

                // With no earlier commit to fall back to, the anchor returns to Origin and the
                // committed extent is dropped.
                element.Anchor.SetPosition(element.Label = element.Origin.Clone());
                element.Extent = null;
            }

            element.HasBottom = true;
            return true;
        }

        /// <summary>
        /// Commits the pending Offset. It is appended to an existing Extent after Span is built
        /// from the prior Extent and Caption records its end position, both for TryPrintTextResult;
        /// with no Extent it becomes a new one.
        /// </summary>
        protected internal void PrintSecond([Buffer] BorderContext element)
        {
            if (element.Offset != null)
            {
                if (element.Extent != null)
                {
                    element.Span = new MetricNode(element.Extent, false);
                    TextCursor.Set(ref element.Caption, element.Label ?? element.Origin.Clone());
                    element.Extent.Add(element.Offset, false);
                }
                else
                {
                    element.Extent = new MetricNode(element.Offset, false);
                }
            }

            // Label now marks the committed end, which later rewinds return to.
            TextCursor.Set(ref element.Label, (TextCursor)element.Anchor);
            element.Offset = null;
        }
    }
}
