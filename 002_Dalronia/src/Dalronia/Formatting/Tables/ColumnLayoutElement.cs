/*
 * Computes table column widths and drives the steps that record a cell segment's render commands.
 * AccumulateMinWidths folds each cell's content and minimum widths into per-column arrays, and
 * DistributeColumnWidths then turns those arrays into final widths. DistributeColumnWidths first
 * builds one ColumnSlot per column from the cells' widths, then applies column definitions, then
 * divides the table width among percent and non-percent columns. The render methods share one
 * RenderContext: RenderCell appends commands to context.n03B0, SaveSnapshot moves them into n9C7B,
 * and TryRenderSegment combines both and then tries TryFlushPending and then TryRestoreSnapshot.
 * BeginRecording stores the combined commands as PendingState, and IsRendered reports the n9C7F
 * flag that TryFlushPending sets.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Dalronia;
using Dalronia.Text;
using Dalronia.Formatting.Contents;
using Dalronia.Drawing.Colors;

namespace Dalronia.Formatting.Tables
{
	internal partial class ColumnLayoutElement : n7F82.LayoutElementBase
	{
		/// <summary>
		/// Writes the result into widths in place and may also shrink minWidths in place. If every
		/// total turns out to be zero it returns before writing anything, so widths keeps whatever
		/// the caller passed in.
		/// </summary>
		protected void DistributeColumnWidths(Table table, List<Table.CellSpan> cells, double[] widths, double availableWidth, double[] maxWidths, double totalWidth, bool percentOnly, double[] minWidths, double[] contentWidths, LayoutPass pass)
		{
			double originalWidth = totalWidth;
			double minTotal = 0;
			int index;
			for (index = 0; index < minWidths.Length; index++)
				minTotal += minWidths[index];
			// In Constrained mode, minimums that overflow a positive availableWidth are cut in
			// proportion to their size. For example, minimums 60 and 40 (total 100) with 80
			// available leave an excess of 20 and become 48 and 32. minTotal is only reset after
			// the loop, so every share is computed against the old total.
			if (minTotal > availableWidth && table.n801E == Table.WidthMode.Constrained && availableWidth > 0)
			{
				var excess = minTotal - availableWidth;
				for (index = 0; index < minWidths.Length; index++)
					minWidths[index] -= excess * (minWidths[index] / minTotal);
				minTotal = availableWidth;
			}
			// In each slot, n9B69 starts as the column minimum. n9B6A gathers either an absolute
			// width or a percent fraction, and n9B6B is true when it holds a percent. n9B6C marks
			// columns that a width has already been given to, and spans skip those columns when
			// they split what is left.
			var slots = new ColumnSlot[table.Columns];
			int slotIndex;
			for (slotIndex = 0; slotIndex < slots.Length; slotIndex++)
				slots[slotIndex] = new ColumnSlot() { n9B69 = minWidths[slotIndex] };
			// Collects single-column cells whose fixed width is still below the column minimum, so
			// that these columns can be raised to their minimum after all cells are applied.
			Collection<int> growable = new Collection<int>();
			foreach (var cell in cells)
			{
				double width, percent;
				// When n9C39 yields no width, the span asks for the content width of its last
				// column, less what its columns already hold. For example, 120 minus existing 30
				// and 50 leaves 40, and that 40 is split among the columns not yet marked n9B6C,
				// or among all spanned columns if every one is marked.
				if (!n9C39(cell.Width, out width, out percent)) {
					if (!slots[cell.Column].n9B6C)
					{
						int openCount = 0;
						width = cell.Column + cell.n7760 < contentWidths.Length ? contentWidths[cell.Column + cell.n7760 - 1] : contentWidths[contentWidths.Length - 1];
						for (int column = cell.Column; column < cell.Column + cell.n7760; column++)
						{
							width -= slots[column].n9B6A;
							if (!slots[column].n9B6C) openCount++;
						}

						if (width > 0)
						{
							if (openCount > 0)
							{
								for (int column = cell.Column; column < cell.Column + cell.n7760; column++)
									if (!slots[column].n9B6C) slots[column].n9B6A += width / openCount;
							} else {
								for (int column = cell.Column; column < cell.Column + cell.n7760; column++)
									slots[column].n9B6A += width / cell.n7760;
							}
						}
					}
				} else {
					// A width with both parts keeps only the percent when percentOnly is set.
					// Otherwise the percent is folded into an absolute width using the unreduced
					// totalWidth, for example 10 + 0.25 × 400 = 110.
					if (!double.IsNaN(width) && !double.IsNaN(percent))
					{
						if (percentOnly) width = double.NaN;
						else
						{
							width += percent * totalWidth;
							percent = double.NaN;
						}
					}
					if (!double.IsNaN(percent))
					{
						// A single-column percent keeps the larger of the old and new percent. The
						// first percent replaces any absolute width already gathered in that
						// column.
						if (cell.n7760 == 1)
						{
							if (slots[cell.Column].n9B6B) slots[cell.Column].n9B6A = Math.Max(slots[cell.Column].n9B6A, percent);
							else
							{
								slots[cell.Column].n9B6A = percent;
								slots[cell.Column].n9B6B = true;
							}
						} else {
							// A spanning percent subtracts the percents its columns already hold.
							// For example, 0.6 over three columns, one of them already at 0.2,
							// leaves 0.4, so each of the two free columns becomes a percent column
							// at 0.2. If no column is free, the remainder is spread evenly over
							// the whole span.
							int openCount = 0;
							double percentSum = 0;
							for (int column = cell.Column; column < cell.Column + cell.n7760; column++)
							{
								if (!slots[column].n9B6B) openCount++;
								else percentSum += slots[column].n9B6A;
							}

							double remaining = percent - percentSum;
							if (remaining > 0) {
								if (openCount == 0)
								{
									for (int column = cell.Column; column < cell.Column + cell.n7760; column++)
										slots[column].n9B6A += remaining / cell.n7760;
								}
								else
								{
									for (int column = cell.Column; column < cell.Column + cell.n7760; column++)
									{
										if (!slots[column].n9B6B)
										{
											slots[column].n9B6A = remaining / openCount;
											slots[column].n9B6C = true;
											slots[column].n9B6B = true;
										}
									}
								}
							}
						}
					}
					else if (cell.n7760 == 1)
					{
						// A fixed width on a column that already holds a percent is ignored.
						// Otherwise the column keeps the larger width.
						if (!slots[cell.Column].n9B6B)
						{
							slots[cell.Column].n9B6A = Math.Max(slots[cell.Column].n9B6A, width);
							if (slots[cell.Column].n9B69 > slots[cell.Column].n9B6A)
							{
								if (!growable.Contains(cell.Column)) growable.Add(cell.Column);
							}
						}
					}
					else
					{
						// A spanning fixed width first subtracts what its columns already hold.
						// The loop stops at the first percent column, so openCount may be partial,
						// but the comment below sets the width to zero in that case anyway.
						int openCount = 0;
						bool hasPercent = false;
						for (int column = cell.Column; column < cell.Column + cell.n7760; column++)
						{
							if (slots[column].n9B6B)
							{
								hasPercent = true;
								break;
							}
							else
							{
								width -= slots[column].n9B6A;
								if (!slots[column].n9B6C) openCount++;
							}
						}
						// A fixed-width span that meets a percent column gives out no width; later
						// cells are still applied.
						if (hasPercent) width = 0;
						if (width > 0)
						{
							if (openCount > 0)
							{
								for (int column = cell.Column; column < cell.Column + cell.n7760; column++)
								{
									// A column whose even share would fall below its minimum is
									// given its minimum and removed from the split. For example,
									// 300 over three empty columns with minimums 150, 50 and 50:
									// the first gets 150, and the others then get 75 each from the
									// second loop.
									if (!slots[column].n9B6C && width > 0 && openCount > 0 && width / openCount < slots[column].n9B69)
									{
										slots[column].n9B6A = slots[column].n9B69;
										slots[column].n9B6C = true;
										width -= slots[column].n9B69;
										openCount--;
									}
								}
								if (width > 0 && openCount > 0)
								{
									for (int column = cell.Column; column < cell.Column + cell.n7760; column++)
									{
										if (!slots[column].n9B6C) {
											slots[column].n9B6A += width / openCount;
											slots[column].n9B6C = true;
										}
									}
								}
							} else {
								for (int column = cell.Column; column < cell.Column + cell.n7760; column++)
									slots[column].n9B6A += width / cell.n7760;
							}
						}
					}
					// Every parsed width marks the cell's first column, whichever branch handled
					// it.
					slots[cell.Column].n9B6C = true;
				}
			}
			// Growable columns that are still non-percent are lifted to their minimum. The added
			// amount goes into minTotal, which leaves less free width for the allocation below.
			foreach (int column in growable)
			{
				if (!slots[column].n9B6B && slots[column].n9B6C && slots[column].n9B69 > slots[column].n9B6A)
				{
					minTotal += slots[column].n9B69 - slots[column].n9B6A;
					slots[column].n9B6A = slots[column].n9B69;
				}
			}

			int columnIndex;
			Table.ColumnDefinition definition;
			// Column definitions are applied after all cells, and only when n6EAF is 1. Mixed
			// widths are folded the same way as for cells. A positive fixed width replaces the
			// value of a column no cell has marked; otherwise the larger value wins.
			for (columnIndex = 0; columnIndex < table.Columns; columnIndex++)
			{
				definition = table.n8022[columnIndex];
				if (definition != null && definition.n6EAF == 1)
				{
					double width, percent;
					if (n9C39(definition.Width, out width, out percent))
					{
						if (!double.IsNaN(width) && !double.IsNaN(percent))
						{
							if (percentOnly) width = double.NaN;
							else {
								width += percent * totalWidth;
								percent = double.NaN;
							}
						}
						if (double.IsNaN(percent) && !slots[columnIndex].n9B6B) {
							if (!slots[columnIndex].n9B6C && width > 0) slots[columnIndex].n9B6A = width;
							else slots[columnIndex].n9B6A = Math.Max(slots[columnIndex].n9B6A, width);
						}
						else if (!double.IsNaN(percent)) {
							if (slots[columnIndex].n9B6B) slots[columnIndex].n9B6A = Math.Max(slots[columnIndex].n9B6A, percent);
							else
							{
								slots[columnIndex].n9B6A = percent;
								slots[columnIndex].n9B6B = true;
							}
						}
						else if (!slots[columnIndex].n9B6B) slots[columnIndex].n9B6A = Math.Max(slots[columnIndex].n9B6A, width);
					}
				}
			}

			// From here totalWidth means the width beyond the minimums. A residue smaller than
			// 0.0001 is treated as zero so that rounding cannot send a table that just fits into
			// the negative branch.
			totalWidth -= minTotal;
			if (Math.Abs(totalWidth) < 0.0001) totalWidth = 0;
			int i;

			// When even the minimums do not fit, each column gets exactly its minimum.
			if (totalWidth < 0) {
				for (i = 0; i < slots.Length; i++)
					widths[i] = slots[i].n9B69;
			} else {
				double percentTotal = 0;
				double fixedTotal = 0;
				double autoTotal = 0;
				// The allocation below changes flags and values in work, while slots keeps the
				// values gathered above.
				ColumnSlot[] work = new ColumnSlot[slots.Length];
				for (int copyIndex = 0; copyIndex < slots.Length; copyIndex++)
				{
					work[copyIndex] = slots[copyIndex].Clone();
				}
				// Percents are added left to right. The column that crosses 1 is trimmed so that
				// it ends at 1, and columns after that fall back to their minimum and count as
				// fixed. For 0.6, 0.5 and 0.3, the second becomes 0.4 and the third reverts to its
				// minimum. Non-percent columns start at their minimum, and autoTotal adds up their
				// gathered widths.
				for (i = 0; i < work.Length; i++)
				{
					if (work[i].n9B6B)
					{
						if (percentTotal < 1 && percentTotal + work[i].n9B6A >= 1) work[i].n9B6A -= percentTotal + work[i].n9B6A - 1;
						else if (percentTotal >= 1) {
							work[i].n9B6A = work[i].n9B69;
							work[i].n9B6B = false;
							widths[i] = work[i].n9B69;
							fixedTotal += work[i].n9B69;
						}

						percentTotal += slots[i].n9B6A;
					}
					else
					{
						widths[i] = work[i].n9B69;
						fixedTotal += work[i].n9B69;
						autoTotal += work[i].n9B6A;
					}
				}

				if (fixedTotal == 0 && percentTotal == 0 && autoTotal == 0) return;

				double fullWidth = originalWidth;

				// When the percents reach 100%, they share the full width less the fixed minimums.
				// For example, 500 − 100 = 400 split as 0.5 and 0.5, where the second column has a
				// minimum of 250: that column takes 250, leaving 150 and a percent total of 0.5.
				if (percentTotal >= 1)
				{
					percentTotal = 1;
					totalWidth = fullWidth - fixedTotal;

					bool clamped = false;

					for (int p = 0; p < work.Length; p++)
					{
						if (work[p].n9B6B)
						{
							if (totalWidth * work[p].n9B6A >= work[p].n9B69) {
								widths[p] = totalWidth * work[p].n9B6A;
							} else {
								widths[p] = work[p].n9B69;
								totalWidth -= work[p].n9B69;
								work[p].n9B6B = false;
								clamped = true;
								percentTotal -= work[p].n9B6A;
							}
						}
					}

					// The first loop may already have set widths for earlier columns, so the
					// survivors are recomputed against what remains. In the example above, the
					// first column becomes 150 × 0.5 / 0.5 = 150. Without a clamp, the first
					// loop's widths stand.
					if (clamped)
					{
						for (int p = 0; p < work.Length; p++)
						{
							if (work[p].n9B6B && percentTotal != 0)
							{
								widths[p] = totalWidth * work[p].n9B6A / percentTotal;
							}
						}
						return;
					}
				}
				else {
					bool done = false;

					// scale is the table width at which the non-percent widths fill exactly the
					// part the percents leave free. It is raised so that every percent column
					// reaches its minimum. For example, autoTotal 200 and percentTotal 0.5 give
					// 400; a 0.25 column with minimum 120 raises it to 480. The result is used
					// only if it fits in fullWidth.
					if (percentOnly)
					{
						double scale = autoTotal / (1 - percentTotal);
						for (int p = 0; p < work.Length; p++)
						{
							if (work[p].n9B6A > 0 && work[p].n9B6B && work[p].n9B69 / work[p].n9B6A > scale)
								scale = work[p].n9B69 / work[p].n9B6A;
						}
						if (scale <= fullWidth)
						{
							for (int p = 0; p < work.Length; p++)
							{
								if (work[p].n9B6B) widths[p] = work[p].n9B6A * scale;
								else widths[p] = work[p].n9B6A;
							}
							done = true;
						}
					}
					// In the general case, percent columns take their share of the full width, and
					// a share below the minimum is clamped and turns the column into a non-percent
					// one. Non-percent columns start at their minimum. preferredWidth adds up
					// their gathered widths, and freePreferredWidth counts only the columns not
					// marked n9B6C.
					if (!done)
					{
						totalWidth = fullWidth;
						double percentWidth = 0;
						double minimumWidth = 0;
						double preferredWidth = 0;
						double freePreferredWidth = 0;
						bool clamped = false;
						for (int p = 0; p < work.Length; p++)
						{
							if (work[p].n9B6B)
							{
								if (totalWidth * work[p].n9B6A >= work[p].n9B69)
								{
									widths[p] = totalWidth * work[p].n9B6A;
									percentWidth += widths[p];
								} else {
									widths[p] = work[p].n9B69;
									work[p].n9B6B = false;
									percentTotal -= work[p].n9B6A;
									work[p].n9B6A = work[p].n9B69;
									clamped = true;
									minimumWidth += widths[p];
									preferredWidth += widths[p];
								}
							} else {
								widths[p] = work[p].n9B69;
								minimumWidth += widths[p];
								preferredWidth += work[p].n9B6A;
								if (!work[p].n9B6C) freePreferredWidth += work[p].n9B6A;
							}
						}
						// If clamped columns and percent widths together overflow, the non-percent
						// columns keep their minimums and the remaining percent columns share what
						// is left in proportion to their percents. Otherwise the percent widths
						// are removed from the space that the non-percent columns can use.
						if (clamped)
						{
							if (percentWidth + minimumWidth > totalWidth)
							{
								totalWidth -= minimumWidth;
								if (percentTotal > 0) {
									for (int p = 0; p < work.Length; p++)
									{
										if (work[p].n9B6B)
										{
											widths[p] = totalWidth * work[p].n9B6A / percentTotal;
										}
									}
								}
								done = true;
							} else {
								totalWidth -= percentWidth;
							}
						} else {
							totalWidth -= percentWidth;
						}
						if (!done) {
							// When the preferred widths do not fit (with 0.01 tolerance), each
							// non-percent column gets its minimum plus part of the spare space in
							// proportion to its preferred-minus-minimum gap. For example, with 300
							// to fill, minimums 50 and 50, and preferred widths 150 and 250, the
							// columns get 116.67 and 183.33.
							if (preferredWidth > totalWidth + 0.01)
							{
								double available = totalWidth - minimumWidth;
								double stretch = preferredWidth - minimumWidth;
								if (stretch > 0)
								{
									for (int p = 0; p < work.Length; p++)
									{
										if (!work[p].n9B6B)
										{
											double extra = work[p].n9B6A - work[p].n9B69;
											widths[p] = work[p].n9B69 + (extra * available / stretch);
											totalWidth -= widths[p];
										}
									}
								}
							}
							else {
								// When the preferred widths fit, the surplus is spread. If
								// preferredWidth is zero, every column grows by surplus × its
								// current width / percentWidth. Otherwise non-percent columns take
								// their preferred width and share the surplus in proportion to it,
								// for example +25 and +75 of 100 for widths of 100 and 300. Only
								// columns not marked n9B6C share, unless there are none.
								double surplus = totalWidth - preferredWidth;

								for (int p = 0; p < work.Length; p++)
								{
									if (preferredWidth == 0)
									{
										double share = percentWidth > 0? surplus*widths[p]/percentWidth: 0;
										widths[p] += share;
										totalWidth -= share;
									} else {
										if (!work[p].n9B6B)
										{
											widths[p] = work[p].n9B6A;
											if (freePreferredWidth == 0)
											{
												if (preferredWidth > 0)
												{
													widths[p] += surplus*widths[p]/preferredWidth;
												}
											} else {
												if (!work[p].n9B6C && freePreferredWidth > 0)
												{
													widths[p] += surplus*widths[p]/freePreferredWidth;
												}
											}
											totalWidth -= widths[p];
										}
									}
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Updates contentWidths and minWidths in list order and only reads maxWidths. A span
		/// therefore sees only the growth made by cells earlier in the list.
		/// </summary>
		static void AccumulateMinWidths(List<Table.CellSpan> cells, double[] maxWidths, double[] minWidths, double[] contentWidths)
		{
			foreach (var cell in cells)
			{
				double contentWidth = cell.n94C9;
				double minWidth = cell.n94CA;
				// A single column keeps the largest content and minimum width seen.
				if (cell.n7760 == 1)
				{
					contentWidths[cell.Column] = Math.Max(contentWidths[cell.Column], contentWidth);
					minWidths[cell.Column] = Math.Max(minWidths[cell.Column], minWidth);
				} else {
					double contentSum = 0, minSum = 0, maxSum = 0;
					bool withinRange = true;
					for (int column = cell.Column; column < cell.Column + cell.n7760; column++)
					{
						contentSum += contentWidths[column];
						minSum += minWidths[column];
						maxSum += maxWidths[column];
						if (!(maxWidths[column] >= minWidths[column])) withinRange = false;
					}
					// The shortfall is split evenly when any column's maximum is below its minimum
					// (or NaN, since the negated comparison catches it), or when the maximums sum
					// to zero or equal the minimums. Otherwise each column receives a share in
					// proportion to its max−min range. For example, a shortfall of 40 over ranges
					// of 10 and 30 adds 10 and 30.
					if (!withinRange || maxSum == 0 || maxSum == minSum)
					{
						double difference = contentWidth - contentSum;
						if (difference > 0)
						{
							for (int column = cell.Column; column < cell.Column + cell.n7760; column++)
								contentWidths[column] += difference / cell.n7760;
						}

						difference = minWidth - minSum;
						if (difference > 0)
						{
							for (int column = cell.Column; column < cell.Column + cell.n7760; column++)
								minWidths[column] += difference / cell.n7760;
						}
					}
					else
					{
						if (contentWidth > contentSum)
						{
							for (int column = cell.Column; column < cell.Column + cell.n7760; column++)
								contentWidths[column] += Math.Max(0, (contentWidth - contentSum) * (maxWidths[column] - minWidths[column]) / (maxSum - minSum));
						}
						if (minWidth > minSum)
						{
							for (int column = cell.Column; column < cell.Column + cell.n7760; column++)
								minWidths[column] += Math.Max(0, (minWidth - minSum) * (maxWidths[column] - minWidths[column]) / (maxSum - minSum));
						}
					}
				}
			}
		}

		/// <summary>
		/// Each of the four cached properties is stored under its own n7A35 key, read through
		/// GetData and written through n7A34. They are filled lazily: PendingState by
		/// BeginRecording, CachedSpacing by RenderCell, and CachedMarker by GetMarker.
		/// </summary>
		[Dalronia.ColumnLayoutMarkers.CachedData]
		protected internal virtual RenderState PendingState {
			get { return GetData<RenderState>(n7A35.n9785, null); }
			set { n7A34<RenderState>(n7A35.n9785, value);}
		}

		[Dalronia.ColumnLayoutMarkers.CachedData]
		protected internal virtual Spacing CachedSpacing {
			get { return GetData<Spacing>(n7A35.n9C6F, null); }
			set { n7A34<Spacing>(n7A35.n9C6F, value);}
		}

		[Dalronia.ColumnLayoutMarkers.CachedData]
		protected internal virtual Spacing CachedTrailingSpacing {
			get { return GetData<Spacing>(n7A35.n9C71, null); }
			set { n7A34<Spacing>(n7A35.n9C71, value);}
		}

		[Dalronia.ColumnLayoutMarkers.CachedData]
		protected internal virtual Dalronia.Text.TextMarker CachedMarker {
			get { return GetData<Dalronia.Text.TextMarker>(n7A35.n9C72, null); }
			set { n7A34<Dalronia.Text.TextMarker>(n7A35.n9C72, value);}
		}

		[Dalronia.ColumnLayoutMarkers.RenderStep]
		protected internal virtual Spacing GetEmptySpacing()
		{
			return Spacing.Empty;
		}

		/// <summary>
		/// Passes size as both of the first two values, and int.MaxValue as the last.
		/// </summary>
		protected internal virtual Spacing.Data CreateSpacingData(double size)
		{
			return new Spacing.Data(size, size, Parent.LayoutMetrics.n7866.n35C0(TextRange.End), int.MaxValue);
		}

		/// <summary>
		/// Start and end flags are chosen from n4E4E, and n40EC and n4EE4 yield the same pair. When
		/// this element's TextRange.End differs from the one n7F60 returns, the flags swap; for
		/// example, n4EE3's start-only becomes end-only.
		/// </summary>
		[Dalronia.ColumnLayoutMarkers.RenderStep]
		protected internal virtual Spacing CreateSpacing(double size)
		{
			bool atStart;
			bool atEnd;
			switch (ContentStyle.n1F50.n4E4E) {
				case Dalronia.Text.n4E4E.n40EC:
					atStart = false;
					atEnd = true;
					break;
				case Dalronia.Text.n4E4E.n4EE4:
					atStart = false;
					atEnd = true;
					break;
				case Dalronia.Text.n4E4E.n4EE3:
					atStart = true;
					atEnd = false;
					break;
				default:
					atStart = true;
					atEnd = true;
					break;
			}
			if (TextRange.End != n7F60().TextRange.End) {
				bool swap = atStart;
				atStart = atEnd;
				atEnd = swap;
			}
			return Spacing.Create(CreateSpacingData(size), atStart, atEnd);
		}

		/// <summary>
		/// The marker is created once and reused until CachedMarker is cleared.
		/// </summary>
		[Dalronia.ColumnLayoutMarkers.RenderStep]
		protected internal virtual Dalronia.Text.TextMarker GetMarker()
		{
			var marker = CachedMarker;
			if (marker == null)
			{
				FontSource fontSource = ContentStyle.n1F50.n4302;
				CachedMarker = marker = new Dalronia.Text.TextMarker(2, 2, fontSource);
			}
			return marker;
		}

		protected internal virtual void FillBackground()
		{
			Publisher.Dest.n1F4E(Colors.Black);
		}

		/// <summary>
		/// Appends this cell's commands to context.n03B0, creating the list if needed, but only
		/// when n3DB9.n1415 is set. Otherwise only the hyphen state below changes.
		/// </summary>
		protected internal void RenderCell([Dalronia.ColumnLayoutMarkers.RenderStep] ColumnLayoutElement.RenderContext context)
		{
			if (context.n3DB9.n1415 != null)
			{
				if (context.n03B0 == null) context.n03B0 = new CommandList();
				// When n20F1 is 32, the spacing comes from CachedSpacing. It is created from the
				// first cell's scaled glyph width (also stored in n9C73), so later cells and
				// contexts reuse that size. n9C7A, the combined form, is built once per context.
				if (context.n3DB9.n20F1 == 32)
				{
					if (context.n9C7A == null)
					{
						context.n3463 = CachedSpacing;
						if (context.n3463 == null) {
							CachedSpacing = context.n3463 = CreateSpacing(n9C73 = context.n2241.n1F5A * context.n33DD * 
								context.n3DB9.n1415.Width(context.n33DF));
						}
						context.n9C7A = Spacing.n0253(context.n0267, Spacing.n0253(context.n3463, context.n0267));
					}
					// A nonzero n2192 needs its scaled amount inserted, so the parts are appended
					// one by one instead of using the prebuilt n9C7A.
					if (context.n2241.n2192 != 0)
					{
						context.n03B0.n35E0(context.n0267, false);
						context.n03B0.n35E0(context.n3463, false);
						context.n03B0.n35E0(context.n2241.n1F5A * context.n2241.n2192, context.n3463.n35F2);
						context.n03B0.n35E0(context.n0267, false);
					}
					else context.n03B0.n35E0(context.n9C7A, false);
				} else {
					context.n03B0.n35E0(context.n0267, false);
					context.n03B0.n35E0(context.n2241.n1F5A * context.n33DD * 
						(context.n3DB9.n1415.Width(context.n33DF) + context.n2241.n2192), false);
					context.n03B0.n35E0(context.n0267, false);
				}
			}
			// The hyphen commands are built once per context from the '-' glyph width and then
			// reused. They are added only once hyphenation has been prepared (n9C7F, set by
			// TryFlushPending); otherwise the list is cleared.
			if ((context.n3DB9.n0AD5 & Dalronia.Text.n3490.n4E3C) != 0 && context.n9C7F)
			{
				if (context.n35EB == null)
				{
					context.n35EB = new CommandList();
					context.n35EB.n35E0(context.n0267, false);
					Dalronia.Binary.Font font = Publisher.n1F57.Resources.n1F58.n3D12(
						ContentStyle.n1F50.FontDescriptor, '-', out double scale);
					Dalronia.Binary.n348F glyph = font.n3DC7(font.Encoding.n20DE('-'));
					context.n35EB.n35E0(context.n2241.n1F5A * context.n33DD * 
						glyph.Width(context.n33DF), false);
					context.n35EB.n35E0(context.n0267, false);
					context.n35EB.n35DA();
				}
				// With no n03B0 (n1415 null), the hyphen list is still built and kept but not
				// appended.
				if (context.n03B0 != null)
				{
					context.n03B0.n35E0(context.n35EB, false);
				}
			}
			else context.n35EB = null;
		}

		/// <summary>
		/// The fresh n014B.n03B0 holds the saved list n9C7B followed by the current n03B0. It is
		/// built even when the n7441 check then returns false.
		/// </summary>
		protected internal bool TryRenderSegment([Dalronia.ColumnLayoutMarkers.RenderStep] ColumnLayoutElement.RenderContext context)
		{
			if (context.n014B.n7F97.n7F9A)
				return false;
			context.n014B.n03B0 = new CommandList();
			if (context.n9C7B != null)
				context.n014B.n03B0.n35E0(context.n9C7B, false);
			if (context.n03B0 != null)
				context.n014B.n03B0.n35E0(context.n03B0, false);
			if (!context.n4F3A.n7FC7.n7441)
				return false;
			if (TryFlushPending(context))
				return true;
			if (TryRestoreSnapshot(context))
				return true;
			// Reached only when neither a flush nor a restore applies, and it still reports
			// success.
			context.n332C = true;
			context.n336B = false;
			return true;
		}

		/// <summary>
		/// Runs at most once per context (guarded by n9C7F) and only when n9C7C is set. It
		/// processes the text from n9357, or from n4884 if that is null.
		/// </summary>
		protected internal bool TryFlushPending([Dalronia.ColumnLayoutMarkers.RenderStep] ColumnLayoutElement.RenderContext context)
		{
			if (context.n9C7F)
				return false;
			if (!context.n9C7C)
				return false;
			Dalronia.Text.Unicode.n4F54(new TextRun(context.n9357 ?? context.n4884, 
				context.n2241), GetMarker(), ContentStyle.n338A.n9C87, Publisher.n1F57,
				ContentStyle.n1F50);
			// Rewinds n2241 to the same buffer that was just processed. The pending commands are
			// dropped, and n9C7F then enables hyphen commands in RenderCell and makes IsRendered
			// return true.
			context.n2241.n1F69(context.n9357 ?? context.n4884);
			context.n03B0 = null;
			context.n9C7F = true;
			return true;
		}

		/// <summary>
		/// Acts only when n9C7E and n9C7D are both clear and exactly one of n9C7B and n03B0 is set.
		/// Setting n9C7E at the end makes a second successful call impossible.
		/// </summary>
		protected internal bool TryRestoreSnapshot([Dalronia.ColumnLayoutMarkers.RenderStep] ColumnLayoutElement.RenderContext context)
		{
			if (context.n9C7E || context.n9C7D)
				return false;
			if (context.n9C7B == null && context.n03B0 == null)
				return false;
			if (context.n9C7B != null && context.n03B0 != null)
				return false;
			// With only current commands, it rewinds to the saved buffer and discards them.
			if (context.n9C7B == null)
			{
				context.n2241.n1F69(context.n9357 ?? context.n4884);
				context.n03B0 = null;
			} else {
				// A copy saved by SaveSnapshot rolls n9C7B and the buffer back one step. The
				// remaining cells are then rendered again through MoveNext, and the method returns
				// false without setting n9C7E.
				if (context.n9C81 != null)
				{
					Dalronia.Text.TextBuffer.Set(ref context.n9357, context.n9C80 ?? context.n4884.Clone());
					context.n9C7B = context.n9C81;
					context.n2241.n1F69(context.n9357);
					context.n9C81 = null;
					context.n9C80 = null;
					while (context.n2241.MoveNext(context.n31E0, 65535))
					{
						context.n3DB9 = context.n2241.n348D;
						RenderCell(context);
					}
					return false;
				}
				// Otherwise it drops the saved list and restarts from a clone of n4884.
				context.n2241.n1F69(context.n9357 = context.n4884.Clone());
				context.n9C7B = null;
			}
			context.n9C7E = true;
			return true;
		}

		/// <summary>
		/// Moves the current commands into n9C7B. If n9C7B already exists, n9C81 and n9C80 first
		/// keep its state and the buffer, so that TryRestoreSnapshot can undo this append.
		/// </summary>
		protected internal void SaveSnapshot([Dalronia.ColumnLayoutMarkers.RenderStep] ColumnLayoutElement.RenderContext context)
		{
			if (context.n03B0 != null) {
				if (context.n9C7B != null)
				{
					context.n9C81 = new CommandList(context.n9C7B, false);
					Dalronia.Text.TextBuffer.Set(ref context.n9C80, context.n9357 ?? context.n4884.Clone());
					context.n9C7B.n35E0(context.n03B0, false);
				} else {
					context.n9C7B = new CommandList(context.n03B0, false);
				}
			}
			// Records where the saved commands end and clears the current list, so RenderCell
			// starts a new batch.
			Dalronia.Text.TextBuffer.Set(ref context.n9357, context.n2241);
			context.n03B0 = null;
		}

		/// <summary>
		/// The saved and current lists are each recorded in their own Begin/End pair with their own
		/// RenderState. Saved commands run from n4884, and current commands from the snapshot
		/// position.
		/// </summary>
		protected internal RenderResult BeginRecording([Dalronia.ColumnLayoutMarkers.RenderStep] ColumnLayoutElement.RenderContext context)
		{
			context.n4F3A.n7FC7.n03B0.n03B0 = new CommandList();
			if (context.n9C7B != null)
			{
				var savedState = new RenderState(context.n4884, 
					context.n9357 ?? context.n4884);
				savedState.n35F0 = new CommandList(context.n9C7B, false);
				context.n4F3A.n7FC7.Begin(savedState, TextRange.End);
				context.n4F3A.n7FC7.Current.n35E0(context.n9C7B, false);
				context.n4F3A.n7FC7.End(savedState);
			}
			if (context.n03B0 != null)
			{
				var currentState = new RenderState(context.n9357 ?? context.n4884, 
					context.n2241.Clone());
				currentState.n35F0 = new CommandList(context.n03B0, false);
				context.n4F3A.n7FC7.Begin(currentState, TextRange.End);
				context.n4F3A.n7FC7.Current.n35E0(context.n03B0, false);
				context.n4F3A.n7FC7.End(currentState);
			}
			// PendingState covers both lists from n4884 to the present position, with saved
			// commands first.
			var pendingState = new RenderState(context.n4884, context.n2241.Clone());
			pendingState.n35F0 = new CommandList();
			if (context.n9C7B != null)
				pendingState.n35F0.n35E0(context.n9C7B, false);
			if (context.n03B0 != null)
				pendingState.n35F0.n35E0(context.n03B0, false);
			PendingState = pendingState;
			// The result includes n3563 only when n31E0.n3DC9 is not -2 and equals n2241.n3DC9,
			// n332C is unset, and the current cell lacks n4E37. Otherwise the result uses n9A46.
			if (context.n31E0.n3DC9 != -2 && context.n31E0.n3DC9 == 
				context.n2241.n3DC9 
				&& !context.n332C 
				&& (context.n2241.n348D.n0AD5 & Dalronia.Text.n3490.n4E37) == 0)
			{
				return RenderResult.n3563|RenderResult.n94F6;
			}
			// A current cell carrying n4E37 at a position other than -2 also sets n412C.
			if (context.n2241.n3DC9 != -2 && (context.n2241.n348D.n0AD5 & Dalronia.Text.n3490.n4E37) != 0)
			{
				context.n4F3A.n7FC7.n412C = true;
			}
			return RenderResult.n9A46|RenderResult.n94F6;
		}

		/// <summary>
		/// True once TryFlushPending has run for this context.
		/// </summary>
		protected internal bool IsRendered([Dalronia.ColumnLayoutMarkers.RenderStep] ColumnLayoutElement.RenderContext context)
		{
			return context.n9C7F;
		}
	}
}
