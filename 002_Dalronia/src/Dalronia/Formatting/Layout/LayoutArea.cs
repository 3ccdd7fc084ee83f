/*
 * Measures a grid-shaped layout area in passes chosen by process.n0C21. When n0C21 is non-default,
 * it settles extents only. It either builds per-column widths from cell values, spreading
 * multi-column cells evenly over their columns, and grows process.n24B6 to the total, or it grows
 * n24B6 to a stored boundary value; it then calls rows.n1F36 and clears cached state. Otherwise it
 * measures the header and footer parts once through MeasurePart and reserves their heights and the
 * outer separator amounts on the cursor's n03A7 extents. It then builds the AreaBand children and
 * calls n8394 repeatedly until rows.n8395 reports no further step. SaveExpansion records the
 * resulting extents in a HashedStore on the owning area, keyed by content id, and GetStoredExtents
 * reads them back.
 */
using Dalronia.Collections;
using Dalronia.Formatting;
using Dalronia.Formatting.Contents;
using Dalronia.Formatting.Contents.Positions;
using System;

namespace Dalronia.Formatting.Layout
{
	using LayoutResult = Dalronia.Formatting.Layout.ArrangeResult;
	partial class LayoutArea : LayoutNode.ElementBase
	{
		/// <summary>
		/// Returns n8253|n7D1A when there are no body rows, when rows.n8392 fails, when n8394
		/// reports n7D19 or when the cursor's Stop is set. A completed pass returns n2452|n7D1A,
		/// plus n309A when the grid's n6127 is set. The finishing pass returns n2452 alone.
		/// </summary>
		public LayoutResult Measure([InputMark] LayoutOptions process, [InputMark] ArrangedPosition rows, [OutputMark] ArrangedPosition parent)
		{
            // A non-default n0C21 marks the finishing pass: no cell is measured and the method
            // returns after settling extents.
            if (process.n0C21 != default(MarginMode))
            {
                // When EdgeHelper.n2B5D holds for this area's n24EC and the parent's n24EC, widths
                // come from the cells; otherwise the BoundaryValues entry for the parent's End
                // edge is used.
                if (EdgeHelper.n2B5D(Bounds.n24EC, Parent.Bounds.n24EC))
                {
                    // Holds one running width per grid column, and every slot starts at zero
                    // before the maxima below.
                    double[] widths = new double[rows.n3B58.Columns];
                    for (int i = 0; i < widths.Length; i++)
                        widths[i] = 0;
                    // n65C0 reads each cell's n7CF1; any other non-default mode reads n7CF0. The
                    // two branches otherwise run the same two passes.
                    if (process.n0C21 == MarginMode.n65C0)
                    {
                        // First pass: only cells with n6087 of 1 or less set a column's width, to
                        // the largest value found in that column.
                        for (int column = 0; column < rows.n3B58.Columns; column++)
                        {
                            // The row range covers n6540, n6155 and n7CEF rows together, the same
                            // three groups MeasurePart offsets into.
                            for (int row = 0; row < rows.n3B58.n6540 + rows.n3B58.n6155 + rows.n3B58.n7CEF; row++)
                            {
                                int r;
                                GridModel.GridCell c = rows.n3B58.n6844(row, column, out r);

                                if (c != null)
                                {
                                    // A cell returned for several positions is handled only where
                                    // n4D93 plus r equals the row and its Column equals the loop
                                    // column, so each cell counts once per pass.
                                    if (c.n4D93 + r == row && c.Column == column)
                                    {
                                        if (c.n6087 <= 1)
                                        {
                                            if (c.n7CF1 > widths[column])
                                                widths[column] = c.n7CF1;
                                        }
                                    }
                                }
                            }
                        }

                        // Second pass: cells with n6087 other than 1 are compared with the summed
                        // widths they cover, and any shortfall is split equally among those
                        // columns. Example: a two-column cell of 100 over widths 30 and 50 sums to
                        // 80; the 20 short adds 10 to each, giving 40 and 60.
                        for (int column = 0; column < rows.n3B58.Columns; column++)
                        {
                            for (int row = 0; row < rows.n3B58.n6540 + rows.n3B58.n6155 + rows.n3B58.n7CEF; row++)
                            {
                                int r;
                                GridModel.GridCell c = rows.n3B58.n6844(row, column, out r);

                                if (c != null)
                                {
                                    if (c.n4D93 + r == row && c.Column == column)
                                    {
                                        if (c.n6087 != 1)
                                        {
                                            double width = 0;

                                            // For n6087 of zero this loop and the one below are
                                            // empty, so the cell changes nothing; column + i must
                                            // stay below Columns.
                                            for (int i = 0; i < c.n6087; i++)
                                            {
                                                width += widths[column + i];
                                            }

                                            if (c.n7CF1 > width)
                                            {
                                                for (int i = 0; i < c.n6087; i++)
                                                {
                                                    // Passes run column by column, so a span handled
                                                    // later sees columns already widened by earlier
                                                    // spans.
                                                    widths[column + i] += (c.n7CF1 - width) / c.n6087;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        for (int column = 0; column < rows.n3B58.Columns; column++)
                        {
                            for (int row = 0; row < rows.n3B58.n6540 + rows.n3B58.n6155 + rows.n3B58.n7CEF; row++)
                            {
                                int r;
                                GridModel.GridCell c = rows.n3B58.n6844(row, column, out r);

                                if (c != null)
                                {
                                    if (c.n4D93 + r == row && c.Column == column)
                                    {
                                        if (c.n6087 <= 1)
                                        {
                                            if (c.n7CF0 > widths[column])
                                                widths[column] = c.n7CF0;
                                        }
                                    }
                                }
                            }
                        }

                        for (int column = 0; column < rows.n3B58.Columns; column++)
                        {
                            for (int row = 0; row < rows.n3B58.n6540 + rows.n3B58.n6155 + rows.n3B58.n7CEF; row++)
                            {
                                int r;
                                GridModel.GridCell c = rows.n3B58.n6844(row, column, out r);

                                if (c != null)
                                {
                                    if (c.n4D93 + r == row && c.Column == column)
                                    {
                                        if (c.n6087 != 1)
                                        {
                                            double width = 0;

                                            for (int i = 0; i < c.n6087; i++)
                                            {
                                                width += widths[column + i];
                                            }

                                            if (c.n7CF0 > width)
                                            {
                                                for (int i = 0; i < c.n6087; i++)
                                                {
                                                    widths[column + i] += (c.n7CF0 - width) / c.n6087;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // The widths are summed and n24B6 is only ever grown along Bounds.End, by the
                    // difference, never shrunk. The cast throws InvalidCastException if n24B6 is
                    // not an ExpandableExtents.
                    double twidths = 0;
                    for (int i = 0; i < widths.Length; i++)
                        twidths += widths[i];
                    if (process.n24B6.n24B1(Bounds.End) < twidths)
                    {
                        ((ExpandableExtents)process.n24B6).Expand(twidths - process.n24B6.n24B1(Bounds.End), Bounds.End);
                    }
                }
                else
                {
                    // A NaN stored value is skipped; otherwise n24B6 grows along the parent's End
                    // edge only when the stored value is larger.
                    if (!double.IsNaN(BoundaryValues[Parent.Bounds.End].n1CF4) && BoundaryValues[Parent.Bounds.End].n1CF4 > process.n24B6.n24B1(Parent.Bounds.End))
                    {
                        ((ExpandableExtents)process.n24B6).Expand(BoundaryValues[Parent.Bounds.End].n1CF4 - process.n24B6.n24B1(Parent.Bounds.End), Parent.Bounds.End);
                    }
                }

                // rows.n1F36(parent) is also called on the n8392 failure path below before
                // returning.
                rows.n1F36(parent);

                // Both caches are cleared after use; MeasurePart reads n836F through n839E, so it
                // must be set again before another header or footer is measured.
                BoundaryValues = null;
                rows.n3B58.n615C.n836F = null;
                return LayoutResult.n2452;
            }

            // A Clone(false) of process is kept in n82F4 before anything below changes process.
            rows.n3B58.n615C.n82F4 = process.Clone(false);

            // The header is measured only once: MeasurePart assigns n82C9, so later calls skip
            // this and reuse the height stored in n82C8.
            if (rows.n3B58.n6540 > 0 && rows.n3B58.n615C.n82C9 == null)
            {
                rows.n3B58.n615C.n82C8 = MeasurePart(PartKind.Header, rows, process);
            }

            // The header height is applied on every call, cached or not: n24D1 on n24E2, and n24D3
            // on both Get(n24C1, …) entries.
            if (rows.n3B58.n6540 > 0)
            {
                process.n67F1.n03A7.n24E2.n24D1(rows.n3B58.n615C.n82C8, false);
                process.n67F1.n03A7.Get(Bounds.n24C1, true).n24D3(rows.n3B58.n615C.n82C8, false);
                process.n67F1.n03A7.Get(Bounds.n24C1, false).n24D3(rows.n3B58.n615C.n82C8, false);
            }


            // Same caching for the footer: MeasurePart assigns n82CB, and the measured height is
            // kept in n8377.
            if (rows.n3B58.n7CEF > 0 && rows.n3B58.n615C.n82CB == null)
            {
                rows.n3B58.n615C.n8377 = MeasurePart(PartKind.Footer, rows, process);
            }
            // The footer height goes through n24D1 on both Get(n24EC, …) entries.
            if (rows.n3B58.n7CEF > 0)
            {
                process.n67F1.n03A7.Get(Bounds.n24EC, true).n24D1(rows.n3B58.n615C.n8377, false);
                process.n67F1.n03A7.Get(Bounds.n24EC, false).n24D1(rows.n3B58.n615C.n8377, false);
            }

            // w1 is the amount reserved before the first row, and w2 the amount after the last
            // row, index n615E - 1.
            double w1 = 0;
            double w2 = 0;

            // In n683F mode with n838F on row 0, each side takes its n8374 value plus half of row
            // 0's n8391; otherwise each side takes half its n8374 value. Example: n8363 = 4, n8391
            // = 6 gives w1 = 7, or 2 without n838F.
            if (rows.n3B58.n6840 == GridModel.GridMode.n683F)
            {
                if (rows.n3B58.n6165[0].n838F)
                {
                    double sepw1 = rows.n3B58.n6165[0].n8391 / 2;
                    w1 = rows.n3B58.n615C.n8374[0].n8363 + sepw1;
                    w2 = rows.n3B58.n615C.n8374[rows.n3B58.n615C.n615E - 1].n8364 + sepw1;
                }
                else
                {
                    w1 = rows.n3B58.n615C.n8374[0].n8363 / 2;
                    w2 = rows.n3B58.n615C.n8374[rows.n3B58.n615C.n615E - 1].n8364 / 2;
                }

            }
            else
            {
                // In any other mode w1 stays 0, and w2 gets half an n8391 added only when the last
                // row has n838F.
                w2 = rows.n3B58.n615C.n8374[rows.n3B58.n615C.n615E - 1].n8364;
                if (rows.n3B58.n6165[rows.n3B58.n6165.Length - 1].n838F)
                {
                    w2 += rows.n3B58.n6165[0].n8391 / 2;
                }
            }

            // w1 goes to the same three targets as the header height, and w2 to the same two as
            // the footer height.
            process.n67F1.n03A7.Get(Bounds.n24C1, true).n24D3(w1, false);
            process.n67F1.n03A7.Get(Bounds.n24C1, false).n24D3(w1, false);
            process.n67F1.n03A7.n24E2.n24D1(w1, false);

            process.n67F1.n03A7.Get(Bounds.n24EC, true).n24D1(w2, false);
            process.n67F1.n03A7.Get(Bounds.n24EC, false).n24D1(w2, false);

            // The sum of both reserved amounts and both part heights; SaveExpansion adds it back
            // to the cursor's current length.
            double totalPartHeight = w1 + w2 + rows.n3B58.n615C.n82C8 + rows.n3B58.n615C.n8377;

            // Children are replaced on every non-finishing call with a new AreaBand over rows.
            children = new AreaBand(rows);

            // With no body rows the header, footer and children are still set up, but no measuring
            // loop runs.
            if (rows.n3B58.n6155 == 0)
            {
                return LayoutResult.n8253 | LayoutResult.n7D1A;
            }

            if (!rows.n8392(parent))
            {
                rows.n1F36(parent);
                return LayoutResult.n8253 | LayoutResult.n7D1A;
            }

            // Each iteration measures through n8394; the loop ends only when rows.n8395 returns
            // false or n8394 reports n7D19.
            while (true)
            {

                // A NaN or infinite n24EC extent in n265A is replaced in both n265A and n24B6,
                // with the cursor's n6542 or with 1000000 when n6542 is itself infinite, so n8394
                // always gets a finite value. The check repeats each iteration.
                if (double.IsNaN(process.n265A[Bounds.n24EC]) || double.IsInfinity(process.n265A[Bounds.n24EC]))
                {
                    if (double.IsInfinity(process.n67F1.n6542))
                    {
                        process.n24B6[Bounds.n24EC] = process.n265A[Bounds.n24EC] = 1000000;
                    }
                    else
                    {
                        process.n24B6[Bounds.n24EC] = process.n265A[Bounds.n24EC] = process.n67F1.n6542;
                    }
                }
                LayoutResult res = n8394(process, rows, parent);
                if ((res & LayoutResult.n7D19) != 0)
                {
                    return LayoutResult.n8253 | LayoutResult.n7D1A;
                }
                bool hfp = rows.n8395(parent);
                if (!hfp)
                {
                    break;
                }
            }

            // Runs only after the loop ends normally, so the abort path above stores nothing.
            SaveExpansion(process.n67F1, totalPartHeight);

            LayoutResult result = LayoutResult.n2452 | LayoutResult.n7D1A;

            if (rows.n3B58.n6127)
            {
                result |= LayoutResult.n309A;
            }

            // Stop is checked after SaveExpansion, so extents are stored even when the result
            // turns into n8253|n7D1A and n309A is dropped.
            if (process.n67F1.Stop)
            {
                return LayoutResult.n8253 | LayoutResult.n7D1A;
            }

            return result;
		}

        /// <summary>
        /// Stores this area's extents on the nearest ancestor of kind n61D4; with no such ancestor
        /// nothing is stored. The store is created lazily under n8398 and keyed by Content.n203D,
        /// so a later call for the same id overwrites the entry.
        /// </summary>
        void SaveExpansion(AreaCursor cursor, double partHeight)
        {
            LayoutArea owner = GetParent(ContentKind.n61D4);
            if(owner == null)
            {
                return;
            }

            HashedStore<EdgeValues> store;

            if ((store = owner.GetData<HashedStore<EdgeValues>>(AreaPropertyKeys.n8398,null)) == null)
            {
                owner.n6361<HashedStore<EdgeValues>>(AreaPropertyKeys.n8398, store = new HashedStore<EdgeValues>());
            }

            // Example: current length 200 and partHeight 30 give width 230; with n681C(0) = 250,
            // shift is 20, so n24BF receives -20 and 250.
            double width = cursor.Current.GetLength() + partHeight;

            double shift = cursor.n681C(0) - width;

            EdgeValues extents = EdgeValues.n24BF(Parent.Bounds, -shift, shift + width, Edges[Bounds.Start], Edges[Bounds.End]);
            
            store[Content.n203D]=extents;
        }

        /// <summary>
        /// Returns null when there is no n61D4 ancestor, when no store exists yet or when the id
        /// was never saved.
        /// </summary>
        internal EdgeValues GetStoredExtents(int id)
        {
            LayoutArea owner = GetParent(ContentKind.n61D4);
            if (owner != null)
            {
                HashedStore<EdgeValues> store = owner.GetData<HashedStore<EdgeValues>>(AreaPropertyKeys.n8398,null);

                if(store!=null && store.ContainsKey(id))
                {
                    return store[id];
                }
            }
            return null;
        }

        /// <summary>
        /// Lays out every header or footer cell in its own cloned options and aligns the offsets
        /// within each row. It then sums the row heights, which the caller caches as n82C8 or
        /// n8377. rowOffset turns part-local rows into grid rows for n6165, n6156, n8370 and n8371:
        /// 0 for the header, and n6540 + n6155 for the footer. Any other kind throws
        /// ArgumentException.
        /// </summary>
        double MeasurePart(PartKind partType, ArrangedPosition rows, LayoutOptions process)
        {

            CellMatrix<SpanEntry<CellPair>> cells;
            AreaBand parts;
            int rowOffset;

            switch (partType)
            {
                case PartKind.Header:
                    rowOffset = 0;
                    // Fresh matrices are allocated on each call and replace earlier ones in n615C;
                    // cells and parts alias them for the rest of the method.
                    rows.n3B58.n615C.n8376 = new CellMatrix<SpanEntry<CellPair>>(rows.n3B58.n6540, rows.n3B58.Columns, false);
                    cells = rows.n3B58.n615C.n8376;
                    rows.n3B58.n615C.n82C9 = new AreaBand(rows.n3B58.n6540, rows.n3B58.Columns);
                    parts = rows.n3B58.n615C.n82C9;
                    break;
                case PartKind.Footer:
                    rowOffset = rows.n3B58.n6540 + rows.n3B58.n6155;
                    rows.n3B58.n615C.n8378 = new CellMatrix<SpanEntry<CellPair>>(rows.n3B58.n7CEF, rows.n3B58.Columns, false);
                    cells = rows.n3B58.n615C.n8378;
                    rows.n3B58.n615C.n82CB = new AreaBand(rows.n3B58.n7CEF, rows.n3B58.Columns);
                    parts = rows.n3B58.n615C.n82CB;
                    break;
                default:
                    throw new ArgumentException("partType");
            }

            foreach (ArrangedPosition.CellPositionItem item in rows.n839C(partType))
            {
                // Each cell gets its own Clone(false) of process, so the edits below are made on
                // that clone.
                LayoutOptions cellProcess = process.Clone(false);

                // Start and width come from n839E at column boundaries. Example: if n839E gives 0
                // at column 0 and 120 at column 2, a cell at column 0 with n6087 = 2 gets start 0
                // and width 120.
                double start = n839E(item.n5CCB.Column, rows.n3B58.n615C.n836F);

                double width = n839E(item.n5CCB.Column + item.n5CCB.n6087, rows.n3B58.n615C.n836F) - start;

                double sep1 = 0;
                double sep2 = 0;

                // When the row has n838F, half of n83A0 is trimmed on each side. Where n83A1
                // holds, another half is trimmed from the start side together with the grid's
                // Start border from n6167. The cell's own Start border and the End border of its
                // last spanned column are then removed as well.
                if (rows.n3B58.n6165[item.n5CCB.n4D93 + rowOffset].n838F)
                {
                    double sep = rows.n3B58.n6165[item.n5CCB.n4D93 + rowOffset].n83A0;

                    start += sep/2;
                    width -= sep;

                    if(n83A1(item.n5CCB.Column, rows.n3B58.Columns))
                    {
                        start += sep/2;
                        width -= sep/2;

                        Border b = rows.n3B58.n6167[Bounds.Start];
                        if(b!=null)
                        {
                            start += b.Length;
                            width -= b.Length;
                        }
                    }
                    if (rows.n3B58.n6156[item.n5CCB.n4D93 + rowOffset, item.n5CCB.Column] != null)
                    {
                        Border b = rows.n3B58.n6156[item.n5CCB.n4D93 + rowOffset, item.n5CCB.Column].Border[Bounds.Start];

                        start += b.Length;
                        width -= b.Length;
                    }
                    if (rows.n3B58.n6156[item.n5CCB.n4D93 + rowOffset, item.n5CCB.Column + item.n5CCB.n6087 - 1] != null)
                    {
                        Border b = rows.n3B58.n6156[item.n5CCB.n4D93 + rowOffset, item.n5CCB.Column + item.n5CCB.n6087 - 1].Border[Bounds.End];

                        width -= b.Length;
                    }
                }
                else
                {
                    // Otherwise half of each shared n8370 border is removed, at the cell's column
                    // and at Column + n6087, so n8370 needs a slot one column past the span. These
                    // halves are kept in sep1 and sep2 for Arrange.
                    Border border = rows.n3B58.n615C.n8370[item.n5CCB.n4D93 + rowOffset, item.n5CCB.Column].Border;
                    if (border != null)
                    {
                        start += border.Length / 2;
                        width -= border.Length / 2;
                        sep1 += border.Length / 2;
                    }

                    Border b = rows.n3B58.n615C.n8370[item.n5CCB.n4D93 + rowOffset, item.n5CCB.Column + item.n5CCB.n6087].Border;
                    if (b != null)
                    {
                        width -= b.Length / 2;
                        sep2 += b.Length / 2;
                    }
                }

                // n265A is replaced with its Clone() before the edits below rather than edited
                // where it came from process.
                cellProcess.n265A = cellProcess.n265A.Clone();

                // Example: Start 10, start 40 and width 120 give Start -30 and End 120 - (-30) =
                // 150.
                cellProcess.n265A[Bounds.Start] -= start;
                cellProcess.n265A[Bounds.End] = width - cellProcess.n265A[Bounds.Start];
                cellProcess.Reference = cellProcess.n265A.Clone();
                cellProcess.n24B6 = cellProcess.n265A.Clone();
                // Each cell gets a fresh AreaCursor built with positive infinity, and the area
                // reads it later under n82D0.
                cellProcess.n67F1 = new AreaCursor(double.PositiveInfinity, false);

                CellPlacer placer = item.n83A7;

                double s1, s2;

                // s1 and s2 are the amounts before and after the cell. In n683F mode, s1 is the
                // row's n8374 n8363 plus half its n8391 when n838F is set. s2 is half of the last
                // spanned row's n8391 plus the first row's n8364, or 0 when the last spanned row
                // lacks n838F.
                if (rows.n3B58.n6840 == GridModel.GridMode.n683F)
                {
                    s1 = rows.n3B58.n615C.n8374[item.n5CCB.n4D93 + rowOffset].n8363;
                    if (rows.n3B58.n6165[item.n5CCB.n4D93 + rowOffset].n838F)
                    {
                        s1 += rows.n3B58.n6165[item.n5CCB.n4D93 + rowOffset].n8391 / 2;
                    }
                    if (rows.n3B58.n6165[item.n5CCB.n4D93 + item.n5CCB.n6088 - 1 + rowOffset].n838F)
                    {
                        s2 = rows.n3B58.n6165[item.n5CCB.n4D93 + rowOffset + item.n5CCB.n6088 - 1].n8391 / 2 + rows.n3B58.n615C.n8374[item.n5CCB.n4D93 + rowOffset].n8364;
                    }
                    else
                    {
                        s2 = 0;
                    }
                }
                else
                {
                    // Otherwise, with n838F, each side takes half of n8391 plus the cell's own
                    // n24C1 or n24EC border. Without it, each side takes half of the shared n8371
                    // border at this row or the next one, and s2 is 0 when the next one is
                    // missing.
                    if (rows.n3B58.n6165[item.n5CCB.n4D93 + rowOffset].n838F)
                    {
                        double gh = rows.n3B58.n6165[item.n5CCB.n4D93 + rowOffset].n8391;
                        s1 = gh / 2;
                        s1 += rows.n3B58.n6156[item.n5CCB.n4D93 + rowOffset, item.n5CCB.Column].Border[Bounds.n24C1].Length;
                        s2 = gh / 2;
                        s2 += rows.n3B58.n6156[item.n5CCB.n4D93 + rowOffset, item.n5CCB.Column].Border[Bounds.n24EC].Length;
                    }
                    else
                    {
                        Border border = rows.n3B58.n615C.n8371[item.n5CCB.n4D93 + rowOffset, item.n5CCB.Column].Border;
                        s1 = border.Length / 2;
                        if (rows.n3B58.n615C.n8371[item.n5CCB.n4D93 + rowOffset + 1, item.n5CCB.Column] != null)
                            s2 = rows.n3B58.n615C.n8371[item.n5CCB.n4D93 + rowOffset + 1, item.n5CCB.Column].Border.Length / 2;
                        else
                            s2 = 0;
                    }
                }

                // n24B6 is reduced by s1 and s2 only around Arrange and restored before
                // ArrangeContent, so content is arranged against the full extents.
                cellProcess.n24B6[Bounds.n24EC] -= s2;
                cellProcess.n24B6[Bounds.n24C1] -= s1;

                LayoutArea area = placer.n61CE(this, cellProcess);
                area.n6361<AreaCursor>(AreaPropertyKeys.n82D0, cellProcess.n67F1);
                area.Arrange(sep1, sep2, s1, s2);

                cellProcess.n24B6[Bounds.n24EC] += s2;
                cellProcess.n24B6[Bounds.n24C1] += s1;

                area.ArrangeContent(cellProcess, placer, null);

                // When the area shares its parent's Bounds and its n24EC edge is still NaN, that
                // edge is filled from the cursor's measured length minus the n24C1 edge.
                if (ReferenceEquals(area.Bounds, area.Parent.Bounds) && double.IsNaN(area.Edges[area.Bounds.n24EC]))
                {
                    area.Edges[area.Bounds.n24EC] = cellProcess.n67F1.n0BA3.n03A7[false, false].GetLength() - area.Edges[area.Bounds.n24C1];
                }

                double v;

                // Only cells whose n6161 is n683F.n6835 contribute a FindOffset value, with NaN
                // read as 0; every other cell uses 0.
                if (item.n5CCB.n6161 == n683F.n6835)
                {
                    v = area.FindOffset(Bounds.n24C1);
                    if (double.IsNaN(v))
                    {
                        v = 0;
                    }
                }
                else
                {
                    v = 0;
                }


                // The same entry is stored at the first row and at the last spanned row, so the
                // height loop below finds a multi-row cell at its last row. Middle rows stay
                // empty.
                cells[item.n5CCB.n4D93, item.n5CCB.Column] = new SpanEntry<CellPair>(item.n5CCB.n4D93, item.n5CCB.Column, item.n5CCB.n6088, item.n5CCB.n6087, new CellPair(cellProcess, area));

                if (item.n5CCB.n6088 > 1)
                    cells[item.n5CCB.n4D93 + item.n5CCB.n6088 - 1, item.n5CCB.Column] = cells[item.n5CCB.n4D93, item.n5CCB.Column];

                parts[item.n5CCB.n4D93, item.n5CCB.Column] = new SpanEntry<LayoutArea>(item.n5CCB.n4D93, item.n5CCB.Column, item.n5CCB.n6088, item.n5CCB.n6087, area, v);
            }

            // Within each row, every positive offset is replaced by the row maximum minus itself.
            // Example: offsets 5, 12 and 0 become 7, 0 and 0, and zero offsets are left unchanged.
            for (int row = 0; row < cells.n2448; row++)
            {
                double maxOffset = 0;
                for (int column = 0; column < cells.Columns; column++)
                {
                    SpanEntry<LayoutArea> part = parts[row, column];
                    if (part != null)
                    {
                        if (row == part.n4D93)
                        {
                            maxOffset = Math.Max(maxOffset, part.n82D5);
                        }
                    }
                }
                for (int column = 0; column < cells.Columns; column++)
                {
                    SpanEntry<LayoutArea> part = parts[row, column];
                    if (part != null)
                    {
                        if (row == part.n4D93)
                        {
                            if (part.n82D5 > 0)
                            {
                                part.n82D5 = maxOffset - part.n82D5;
                            }
                        }
                    }
                }
            }

            // h starts with half of the first row's n8391 for the header, or the last row's for
            // the footer, when n838F is set, plus half of the grid's n24C1 border when present.
            double h = 0;

            switch (partType)
            {
                case PartKind.Header:
                    if (rows.n3B58.n6165[0].n838F)
                    {
                        h += rows.n3B58.n6165[0].n8391 / 2;
                        if (rows.n3B58.n6167[Bounds.n24C1] != null)
                            h += rows.n3B58.n6167[Bounds.n24C1].Length / 2;
                    }
                    break;
                case PartKind.Footer:
                    if (rows.n3B58.n6165[rows.n3B58.n615C.n615E - 1].n838F)
                    {
                        h += rows.n3B58.n6165[rows.n3B58.n615C.n615E - 1].n8391 / 2;
                        if (rows.n3B58.n6167[Bounds.n24C1] != null)
                            h += rows.n3B58.n6167[Bounds.n24C1].Length / 2;
                    }
                    break;
            }


            // Rows are processed top to bottom, because parts.n82D2 reads heights that n83AD
            // recorded for earlier rows.
            for (int row = 0; row < cells.n2448; row++)
            {
                double hrow = 0;
                for (int column = 0; column < cells.Columns; column++)
                {
                    SpanEntry<CellPair> part = cells[row, column];
                    if (part == null)
                        continue;
                    // Each entry is measured at its last row: content height plus the n3ECC minus
                    // n6747 edge difference along n24C1, plus any positive alignment offset.
                    if (part.n4D93 + part.n6088 - 1 == row)
                    {

                        double off = parts[part.n4D93, part.Column].n82D5;

                        double h1;
                        if (part.n6088 == 1)
                        {
                            h1 = part.Item.Height + parts[part.n4D93, part.Column].Item.Edges.n3ECC.n24B1(Bounds.n24C1)
                                   - parts[part.n4D93, part.Column].Item.Edges.n6747.n24B1(Bounds.n24C1);

                            if (off > 0)
                                h1 += off;
                        }
                        else
                        {
                            h1 = part.Item.Height + parts[part.n4D93, part.Column].Item.Edges.n3ECC.n24B1(Bounds.n24C1)
                                   - parts[part.n4D93, part.Column].Item.Edges.n6747.n24B1(Bounds.n24C1);
                            if (off > 0)
                                h1 += off;

                            // A multi-row cell subtracts the heights of its earlier rows. Example:
                            // content 80 spanning two rows, with the first row already 30, needs
                            // 50 in this row.
                            for (int i = 0; i < part.n6088 - 1; i++)
                            {
                                h1 -= parts.n82D2(part.n4D93 + i);
                            }
                            hrow = Math.Max(hrow, h1);
                        }


                        hrow = Math.Max(h1, hrow);

                    }
                }
                parts.n83AD(hrow);
                h += hrow;
            }



            // Parts whose n24EC agrees with this area's n24EC, per EdgeHelper.n2B5D, take n6161
            // from the grid's n83AE for the same row, column and part.
            for (int row = 0; row < cells.n2448; row++)
            {
                for (int column = 0; column < cells.Columns; column++)
                {
                    SpanEntry<LayoutArea> part = parts[row, column];
                    if (part != null && EdgeHelper.n2B5D(Bounds.n24EC, part.Item.Bounds.n24EC))
                    {
                        part.n6161 = rows.n3B58.n83AE(row, column, partType).n6161;
                    }
                }
            }

            return h;
        }

        /// <summary>
        /// Receives sep1, sep2, s1 and s2 from MeasurePart while n24B6 is still reduced by s1 and
        /// s2; this version does nothing, so only overrides act on them.
        /// </summary>
        protected virtual void Arrange(double startOffset, double endOffset, double beforeOffset, double afterOffset)
        {

        }
        
    }
}
