/*
 * Lays out a table for a cell-based area: it measures each cell's content, turns column
 * definitions and widths into column edge positions, and reports the table's right edge.
 * ResolveEndPosition is the entry point. On its first call it sets up the grid through
 * LayoutContent and BuildGrid, and it builds the column positions once through
 * ComputeColumnWidths. The results are cached on the TableContent's TableLayoutContentData, so
 * later calls reuse Origin. ArrangeTable separately fills each cell's minimum and maximum content
 * width, and it runs once per table because of the IsPrepared flag.
 */
namespace Dalronia.Formatting.Layout
{
	using Edge = Dalronia.Side;
	using LayoutResult = Dalronia.Formatting.Layout.ArrangeResult;
	using LayoutAction = Dalronia.Formatting.ContentFormatMode;
	using LayoutContent = Dalronia.Formatting.EdgeValues;
	using ExpandableRange = Dalronia.FlowNode;
	using System;
	using System.Collections.Generic;

	using Dalronia.Formatting;
	using Dalronia.Formatting.Contents;
	using Dalronia.Formatting.Contents.Positions;
	using Dalronia.Xml.Attributes;
	using IntericNestedAttribute = Dalronia.Xml.Attributes.LengthAttribute;

	public partial class CellLayout : Track.ITrackOwner
	{
		/// <summary>
		/// The base version always throws, so each format-specific area class must override it.
		/// ResolveEndPosition calls it once, with a clone of the current run, before BuildGrid.
		/// </summary>
		protected virtual void LayoutContent(LayoutContent buffer)
		{
			throw new InvalidOperationException("Override this method in format specific area class.");
		}

		/// <summary>
		/// The axis layout of an image or other sized content (its natural extents and how they
		/// stretch); each format's area class builds it from its own source node and caches it.
		/// </summary>
		protected virtual AxisLayout CreateAxisLayout(IMutableSideValues<Interval> lengths)
		{
			throw new InvalidOperationException("Override this method in format specific area class.");
		}


		/// <summary>
		/// For every cell, lays out the content twice with an unbounded line. The Measure pass
		/// gives ContentMinimumWidth and the Arrange pass gives ContentMaximumWidth. Both widths
		/// then grow by the border space that cell takes.
		/// </summary>
		protected void ArrangeTable(TableContent data4Preparation)
		{
			// The flag is set before any work is done, so a second call returns at once, even if
			// the first call threw partway through.
			if (data4Preparation.IsPrepared)
				return;

			data4Preparation.IsPrepared = true;
			int rowsCount = data4Preparation.HeaderRows +
				data4Preparation.BodyRows + data4Preparation.FooterRows;

			// Walks header, body and footer rows as one sequence of numbered rows.
			for (int row = 0; row < rowsCount; row++)
			{
				for (int column = 0; column < data4Preparation.Columns; column++)
				{
					int rowSpanShift;
					TableContent.Cell cell =
						data4Preparation.GetCellByCellNumber(row,
					  column, out rowSpanShift);

					// Only the slot where a cell starts is handled, so a cell covering several
					// rows or columns is measured exactly once. Empty slots and slots covered by
					// another cell's span are skipped.
					if (cell == null || cell.Row + rowSpanShift != row ||
						cell.Column != column)
						continue;

					Position contentPosition =
						cell.ChildContentFlow.CreatePosition(null, null);
					LayoutState operators = new LayoutState();
					CellLayout area = cell.ChildContentFlow.Tree.BuildLayout(
						 cell.ChildContentFlow, this, operators, contentPosition,
						 ElementKind.Container);
					// Both runs start with an infinite extent, so content is never forced to wrap
					// by available width. The current run is chained to that left run with zero
					// offset.
					operators.rightRun = operators.leftRun = new ExpandableRange(
					  null, Span.Start, null, 0, null, double.PositiveInfinity);
					operators.currentRun = new ExpandableRange(
						(ExpandableRange)operators.leftRun, Span.Start, (ExpandableRange)operators.leftRun, 0,
						(ExpandableRange)operators.leftRun, 0);
					operators.Kind =
					  new StageStack(double.PositiveInfinity, false);
					operators.mode = LayoutAction.Measure;
					// ArrangeBlock is called repeatedly until its result has the Done bit. The
					// loop body is empty because each call advances the shared layout state
					// itself.
					do
					{
					 } while ((area.ArrangeBlock(operators, contentPosition, null) &
							LayoutResult.Done) == 0);

					// The width reached at the end of the left run after the Measure pass becomes
					// the minimum content width.
					cell.ContentMinimumWidth = operators.leftRun.Shift(
					  Span.End);

					contentPosition = cell.ChildContentFlow.CreatePosition(
						null, null);
					// A fresh position, state and layout are built, because the Measure pass
					// consumed the previous ones.
					operators = new LayoutState();
					area = cell.ChildContentFlow.Tree.BuildLayout(
						cell.ChildContentFlow, this, operators, contentPosition,
						ElementKind.Container);

					operators.rightRun = operators.leftRun = new ExpandableRange(
						null, Span.Start, null, 0, null, double.PositiveInfinity);
					operators.currentRun = new ExpandableRange(
						(ExpandableRange)operators.leftRun, Span.Start, (ExpandableRange)operators.leftRun, 0,
						(ExpandableRange)operators.leftRun, 0);
					operators.Kind = new StageStack(
						double.PositiveInfinity, false);
					operators.mode = LayoutAction.Arrange;
					do
					{
					} while ((area.ArrangeBlock(operators, contentPosition, null) &
							LayoutResult.Done) == 0);

					// The same end-of-run width, taken after the Arrange pass, becomes the maximum
					// content width.
					cell.ContentMaximumWidth = operators.leftRun.Shift(
						Span.End);

					// When the row draws borders, each cell pays one border width. The first and
					// last columns pay an extra half border, plus half the table's outer left or
					// right border in Default mode. Example: border width 2, left table border 4,
					// column 0 in Default mode gives 2 + 1 + 2 = 5.
					if (data4Preparation.BorderWidths[row].DrawBorder)
					{
						double spacing = data4Preparation.BorderWidths[row].Width;
						if (column == 0)
						{
							spacing += data4Preparation.BorderWidths[row].Width / 2;
							if (data4Preparation.WidthMode == TableContent.LayoutMode.Default)
								spacing += data4Preparation.TableBorders[Edge.Left].Length / 2;
						}
						if (column == data4Preparation.Columns - 1)
						{
							spacing += data4Preparation.BorderWidths[row].Width / 2;
							if (data4Preparation.WidthMode == TableContent.LayoutMode.Default)
								spacing += data4Preparation.TableBorders[Edge.Right].Length / 2;
						}
						cell.ContentMinimumWidth += spacing;
						cell.ContentMaximumWidth += spacing;

						// Cell borders are looked up by the cell's starting row and the current
						// column, and both side lengths are added to both widths.
						TableContent.CellBorder cellBorder =
							data4Preparation.CellBorders[cell.Row + rowSpanShift, column];
						double bordersWidth = cellBorder.Sides[Edge.Left].Length +
							cellBorder.Sides[Edge.Right].Length;
						cell.ContentMinimumWidth += bordersWidth;
						cell.ContentMaximumWidth += bordersWidth;
					}
					else
					{
						// Without drawn borders, the cell pays half of the shared border on its
						// left edge and half of the one after its last spanned column, which sits
						// at column + Span.
						CellBorder leftBorder =
							data4Preparation.TableLayoutContentData.Forward[row, column];
						CellBorder rightBorder =
							data4Preparation.TableLayoutContentData.Forward[row, column + cell.Span];
						double bordersWidth = leftBorder.First.Length / 2 +
							rightBorder.First.Length / 2;
						cell.ContentMinimumWidth += bordersWidth;
						cell.ContentMaximumWidth += bordersWidth;
					}
				}
			}
		}

		/// <summary>
		/// Writes the table's end position into container4Measure[Span.End]. The grid and the
		/// column positions are computed only while their cached data is still null.
		/// </summary>
		private void ResolveEndPosition(SideMap<Interval> container4Measure,
			LayoutState execArgs)
		{
			TableContent content = (TableContent)Content2.Children2;

			// First call only. SelectedIndex is set to the total row count, then the content is
			// formatted and the grid is built.
			if (content.TableLayoutContentData == null)
			{
				content.TableLayoutContentData = new RouteData
				{
					SelectedIndex = content.HeaderRows + content.BodyRows +
						content.FooterRows
				};
				content.InitFormatting();
				LayoutContent(execArgs.currentRun.Clone());
				BuildGrid();
			}

			// Samples is sized for Columns + 1 entries: a leading 0 plus one running edge per
			// column.
			if (content.TableLayoutContentData.Samples == null)
			{
				content.TableLayoutContentData.Samples =
					new List<double>(content.Columns + 1);

				ComputeColumnWidths(execArgs.currentRun,
					content, execArgs.mode);

				// The extra width past the last column edge depends on WidthMode and on whether
				// the first row draws borders. Default mode without borders adds High / 2. Other
				// modes without borders add nothing.
				double table2ContentWidthDifference = 0;
				if (content.WidthMode == TableContent.LayoutMode.Default)
				{
					if (content.BorderWidths[0].DrawBorder)
					{
						table2ContentWidthDifference =
							content.BorderWidths[0].Width / 2 +
							content.TableLayoutContentData.High;
					}
					else
					{
						table2ContentWidthDifference =
							content.TableLayoutContentData.High / 2;
					}
				}
				else
				{
					if (content.BorderWidths[0].DrawBorder)
					{
						table2ContentWidthDifference =
							content.BorderWidths[0].Width / 2 +
							content.TableLayoutContentData.High / 2;
					}
				}

				// Origin is the last column edge plus that extra width, so the reported end
				// includes the trailing border space.
				content.TableLayoutContentData.Origin =
					content.TableLayoutContentData.Samples[
						content.TableLayoutContentData.Samples.
						Count - 1] + table2ContentWidthDifference;
			}

			container4Measure[Span.End].Value =
				content.TableLayoutContentData.Origin;
		}

		/// <summary>
		/// Fills TableLayoutContentData.Samples with column edge positions. Any TableLayout value
		/// other than Auto or Fixed throws.
		/// </summary>
		protected virtual void ComputeColumnWidths(LayoutContent list,
			TableContent content, LayoutAction executionMode)
		{
			if (content.TableLayout != AutoMode.Auto &&
				content.TableLayout != AutoMode.Fixed)
				throw new InvalidOperationException("Invalid TableLayout property.");

			double[] tableColumnWidths = new double[content.Columns];

			// The available width comes from the end of the given run. An explicit table width is
			// resolved against it and capped at it.
			double contentBoxWidth = list.Shift(Span.End);
			double width = double.NaN;
			if (content.Width != null)
			{
				width = content.Width.GetLength(AttributeKind.Absolute2, null, contentBoxWidth);
				if (width > contentBoxWidth)
					width = contentBoxWidth;
			}

			// With no usable table width, columns are sized from content. Auto layout also takes
			// that path, even when a width is given.
			bool useRelativeWidthEvaluation = double.IsNaN(width) || width == 0;
			bool useMinimumWidthEvaluation = useRelativeWidthEvaluation ||
				content.TableLayout == AutoMode.Auto;
			// The unbounded case uses infinity in Arrange mode and the available width in Measure
			// mode, matching how ArrangeTable gets the maximum and minimum widths.
			if (double.IsNaN(width) || width == 0)
			{
				if (executionMode == LayoutAction.Arrange)
					width = double.PositiveInfinity;
				else
					width = contentBoxWidth;
			}

			// Width can only still be NaN here if the available width itself was NaN.
			if (double.IsNaN(width))
				throw new InvalidOperationException("Invalid contentBox.");

			// The space taken by Low, High and the first row's border width is removed from the
			// width that columns can share. Default mode without borders removes only half of Low
			// and High.
			if (content.WidthMode == TableContent.LayoutMode.Default)
			{
				if (content.BorderWidths[0].DrawBorder)
				{
					width -= content.TableLayoutContentData.
						Low;
					width -= content.BorderWidths[0].Width;
					width -= content.TableLayoutContentData.
						High;
				}
				else
				{
					width -= content.TableLayoutContentData.
						Low / 2;
					width -= content.TableLayoutContentData.
						High / 2;
				}
			}
			else if (content.BorderWidths[0].DrawBorder)
			{
				width -= content.TableLayoutContentData.
						Low / 2;
				width -= content.BorderWidths[0].Width;
				width -= content.TableLayoutContentData.
						High / 2;
			}

			double[] columnWidths = new double[content.Columns];
			// In the content-sized path, only a plain absolute width on a one-column definition is
			// kept. Percent, proportional, missing or spanning widths become -1, meaning "no
			// width".
			if (useMinimumWidthEvaluation)
			{
				for (int column = 0; column < content.Columns; column++)
				{
					TableContent.Column wd = content.ColumnDefs[column];
					if (wd != null)
					{
						double absoluteWidth, percentWidth;
						if (wd.Span == 1 && TryParseWidth(
							wd.Width, out absoluteWidth, out percentWidth))
						{
							if (!double.IsNaN(percentWidth))
							{
								absoluteWidth = -1;
							}
							else if (double.IsNaN(absoluteWidth))
							{
								absoluteWidth = -1;
							}
						}
						else
						{
							absoluteWidth = -1;
						}

						columnWidths[column] = absoluteWidth;
						// A spanning definition copies its value into the following columns and
						// advances the outer loop index past them.
						for (int j = 1; j < wd.Span; j++)
						{
							column++;
							columnWidths[column] = absoluteWidth;
						}
					}
					else
					{
						columnWidths[column] = -1;
					}
				}
			}
			else
			{
				// First pass for an explicit width. It sums the proportional weights and subtracts
				// the absolute and percent widths from the remainder, which is clamped at zero.
				double aw4ContentWidth = 0;
				double widthRemain = width;
				for (int i = 0; i < content.Columns; i++)
				{
					if (content.ColumnDefs[i] != null)
					{
						double absoluteWidth, relativWidth, contentWidth;
						if (TryParseWidth(
							content.ColumnDefs[i].Width, out absoluteWidth,
							out relativWidth, out contentWidth))
						{
							if (!double.IsNaN(contentWidth))
								aw4ContentWidth += contentWidth;

							if (!double.IsNaN(absoluteWidth))
								widthRemain -= absoluteWidth;

							if (!double.IsNaN(relativWidth))
								widthRemain = widthRemain - (relativWidth * width);
						}
					}
				}
				if (widthRemain < 0)
					widthRemain = 0;

				// Second pass. Each definition gets absolute + percent × width + its weight's
				// share of the remainder, divided over its span. Example: width 300 with columns
				// 100, 1* and 2* leaves 200, giving 100, 66.7 and 133.3.
				for (int column = 0; column < content.Columns; column++)
				{
					TableContent.Column wd = content.ColumnDefs[column];
					if (wd != null)
					{
						double absolutWidth;
						if (TryParseWidth(wd.Width, out absolutWidth,
							out double relativWidth, out double contentWidth))
						{
							if (double.IsNaN(absolutWidth))
								absolutWidth = 0;

							if (!double.IsNaN(relativWidth))
								absolutWidth = absolutWidth + relativWidth * width;

							if (!double.IsNaN(contentWidth))
								absolutWidth = absolutWidth + (contentWidth /
								   aw4ContentWidth) * widthRemain;

							absolutWidth /= wd.Span;
						}
						else
						{
							absolutWidth = -1;
						}

						columnWidths[column] = absolutWidth;
						for (int i = 1; i < wd.Span; i++)
						{
							column++;
							columnWidths[column] = absolutWidth;
						}
					}
					else
					{
						columnWidths[column] = -1;
					}
				}
			}

			// Content-based sizing is handed to the seven-argument overload, which writes into
			// tableColumnWidths.
			if (useMinimumWidthEvaluation)
			{
				ComputeColumnWidths(content, tableColumnWidths,
					contentBoxWidth, columnWidths, width,
					useRelativeWidthEvaluation, executionMode);
			}
			else
			{
				// Otherwise columns without a width from their definition stay at -1 until a
				// first-row cell width fills them.
				for (int column = 0; column < content.Columns; column++)
				{
					tableColumnWidths[column] = -1;
				}
				for (int i = 0; i < columnWidths.Length; i++)
				{
					if (columnWidths[i] > -1)
					{
						tableColumnWidths[i] = columnWidths[i];
					}
				}

				// The counter counts columns that did receive a width. Each such column's width is
				// subtracted from the width still left, once per column, including columns filled
				// by a spanning cell.
				int tableColumnsWithoutWidth = 0;
				for (int column = 0; column < content.Columns; column++)
				{
					if (tableColumnWidths[column] == -1)
					{
						TableContent.Cell cell =
							content.GetCellByCellNumber(0, column, out int rowSpanShift);
						if (cell != null && cell.Width != null)
						{
							double absoluteWidth = double.NaN;
							if (cell.Width != null)
							{
								absoluteWidth = cell.Width.GetLength(
								  AttributeKind.Absolute2, null, contentBoxWidth);
							}

							if (!double.IsNaN(absoluteWidth))
							{
								for (int j = 0; j < cell.Span; j++)
								{
									tableColumnWidths[column + j] =
										absoluteWidth / cell.Span;
								}

								// A first-row cell's resolved width is split evenly over its
								// spanned columns. Only the first column is subtracted here; the
								// others are subtracted when the loop reaches them.
								width -= tableColumnWidths[column];
								tableColumnsWithoutWidth++;
							}
						}
					}
					else
					{
						width -= tableColumnWidths[column];
						tableColumnsWithoutWidth++;
					}
				}
				// Leftover width is split evenly across every column if all of them have a width.
				// Otherwise it is shared equally among the columns still at -1.
				if (width > 0)
				{
					if (content.Columns == tableColumnsWithoutWidth)
					{
						for (int column = 0; column < content.Columns; column++)
						{
							tableColumnWidths[column] += width / content.Columns;
						}
					}
					else
					{
						for (int column = 0; column < content.Columns; column++)
						{
							if (tableColumnWidths[column] == -1)
							{
								tableColumnWidths[column] =
									width / (content.Columns -
									tableColumnsWithoutWidth);
							}
						}
					}
				}
			}

			// The first column edge starts after the table's leading border space, using the same
			// WidthMode and DrawBorder cases as the width reduction above.
			double x;
			if (content.WidthMode == TableContent.LayoutMode.Default)
			{
				if (content.BorderWidths[0].DrawBorder)
				{
					x = content.TableLayoutContentData.
						Low +
						content.BorderWidths[0].Width / 2;
				}
				else
				{
					x = content.TableLayoutContentData.
						Low / 2;
				}
			}
			else if (content.BorderWidths[0].DrawBorder)
			{
				x = content.BorderWidths[0].Width / 2;
			}
			else
			{
				x = 0;
			}

			// Samples begins with 0, followed by the running right edge of each column. Example:
			// start offset 4 and widths 50 and 30 give 0, 54, 84.
			content.TableLayoutContentData.Samples.Add(0);
			for (int j = 0; j < content.Columns; j++)
			{
				// A column that never received a width counts as zero wide.
				if (tableColumnWidths[j] == -1)
					tableColumnWidths[j] = 0;

				x += tableColumnWidths[j];
				content.TableLayoutContentData.Samples.Add(x);
			}
		}

		/// <summary>
		/// Reads the absolute, percent and proportional parts of a width, where NaN means a part is
		/// not given. Percent is divided by 100, so 25% becomes 0.25. Succeeds if any part is
		/// given; null yields all NaN and false.
		/// </summary>
		private static bool TryParseWidth(IntericNestedAttribute value,
			out double absoluteWidth, out double percentWidth,
			out double contentWidth)
		{
			if (value == null)
			{
				absoluteWidth = percentWidth = contentWidth = double.NaN;
				return false;
			}
			else
			{
				absoluteWidth = value.GetUnitLength(
					AttributeKind.Absolute2);
				percentWidth = value.GetUnitLength(
					AttributeKind.Relative2) / 100;
				contentWidth = value.GetUnitLength(
					AttributeKind.Proportional);

				return !double.IsNaN(absoluteWidth) ||
					!double.IsNaN(percentWidth) ||
					!double.IsNaN(contentWidth);
			}
		}

		/// <summary>
		/// The two-part form fails for any width with a proportional part, so callers only see
		/// absolute or percent widths.
		/// </summary>
		private bool TryParseWidth(IntericNestedAttribute value,
			out double absoluteWidth, out double percentWidth)
		{
			if (TryParseWidth(value, out absoluteWidth,
				out percentWidth, out double contentWidth))
			{
				return double.IsNaN(contentWidth);
			}
			else
			{
				return false;
			}
		}
	}
}
