/*
 * Loads one worksheet from its XML package part into a grid of cells, works out row heights,
 * column widths and drawing anchors, and cuts the loaded area into printable page ranges.
 * LoadFromXml must run first. It fills the grid so that every slot covered by a merged area refers
 * to the same Cell object, parses formulas using a temporary table of shared formulas, then builds
 * the page layout and reads images. SplitIntoPages then computes page breaks from the stored sizes
 * and that layout. It can replace parts of merged cells that cross a break, and it returns one
 * CellRangeEnumerator per page. All these enumerators walk the same shared grid.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dalronia.Charting.Xlsx.Formulas;
using Dalronia.Collections;
using Dalronia.Xml;
using Dalronia.Xml.Attributes;
using Dalronia.Layout.Formatting;

namespace Dalronia.Charting.Xlsx.Formatting
{
	using StyledElement = Dalronia.Numbering.StyledElement;
	using NumberAttribute = Dalronia.Xml.Attributes.NumberAttribute;
	/// <summary>
	/// Represents a worksheet
	/// </summary>
	internal class CellGrid : IEnumerable<Cell>
	{
		#region Nested Types

		/// <summary>
		/// Represents the range in the worksheet
		/// </summary>
		public class CellRangeEnumerator : IEnumerator<Cell>, IEnumerable<Cell>
		{
			#region Fields

			/// <summary>
			/// Current slot. column starts one before firstColumn so that the first MoveNext lands
			/// on the first column.
			/// </summary>
			private int column;
			private int row;

			/// <summary>
			/// The grid shared with the owning sheet; it is set to null by Dispose.
			/// </summary>
			private Collections.CellGrid<Cell> content;

			/// <summary>
			/// Inclusive, zero-based bounds of the range.
			/// </summary>
			private readonly int firstRow;
			private readonly int lastRow;
			private readonly int firstColumn;
			private readonly int lastColumn;

			/// <summary>
			/// Counts how many times the last MoveNext call wrapped to a new row, so callers can
			/// tell where rows start.
			/// </summary>
			private int rowsSkipped;

			#endregion
			#region Constructors

			/// <summary>
			/// Initializes a new instance of the <see cref="CellRangeEnumerator"/> class.
			/// </summary>
			/// <param name="content">The containing table.</param>
			/// <param name="firstRow">The start row.</param>
			/// <param name="lastRow">The end row.</param>
			/// <param name="firstColumn">The start column.</param>
			/// <param name="lastColumn">The end column.</param>
			public CellRangeEnumerator(Collections.CellGrid<Cell> content, int firstRow, int lastRow, int firstColumn, int lastColumn)
			{
				this.content = content;

				this.firstRow = firstRow;
				this.lastRow = lastRow;
				this.firstColumn = firstColumn;
				this.lastColumn = lastColumn;

				// Same starting state as Reset.
				column = firstColumn - 1;
				row = firstRow;
			}

			#endregion

			#region IEnumerator<Cell> Members

			/// <summary>
			/// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
			/// </summary>
			public void Dispose()
			{
				// Dropping the grid means this instance cannot be enumerated again after a foreach
				// has disposed it.
				content = null;
			}

			/// <summary>
			/// Advances the enumerator to the next element of the collection.
			/// </summary>
			/// <returns>
			/// true if the enumerator was successfully advanced to the next element; false if the enumerator has passed the end of the collection.
			/// </returns>
			/// <exception cref="T:System.InvalidOperationException">The collection was modified after the enumerator was created. </exception>
			public bool MoveNext()
			{
				// The count covers this call only.
				rowsSkipped = 0;
				// Steps column by column and wraps to the next row past lastColumn. Example: for
				// columns 0–2, after (0,2) the next call moves to column 3, wraps to row 1 with
				// rowsSkipped = 1, and stops at (1,0).
				while (row <= lastRow)
				{
					column++;
					if (column > lastColumn)
					{
						column = firstColumn - 1;
						rowsSkipped++;
						row++;
					}
					else if (content[row, column] == null || content[row, column].Position.Column == column)
					{
						// A slot is yielded when it is empty or when its cell starts in this
						// column, so the slots to the right of a horizontally merged cell are
						// skipped. Slots below a merged cell's first row are still yielded, and
						// Current reports them as null.
						return true;
					}
				}
				return false;
			}

			/// <summary>
			/// Number of row wraps made by the most recent MoveNext. It is 0 when the next slot was
			/// found in the same row.
			/// </summary>
			public int RowsSkipped
			{
				get { return rowsSkipped; }
			}

			/// <summary>
			/// Sets the enumerator to its initial position, which is before the first element in the collection.
			/// </summary>
			/// <exception cref="T:System.InvalidOperationException">The collection was modified after the enumerator was created. </exception>
			public void Reset()
			{
				column = firstColumn - 1;
				row = firstRow;
			}

			/// <summary>
			/// Gets the element in the collection at the current position of the enumerator.
			/// </summary>
			public Cell Current
			{
				get
				{
					// A slot whose cell starts on another row belongs to a vertically merged area.
					// Example: with A1:B2 merged, (1,0) gives null, while (0,0) gives the merged
					// cell.
					if (content[row, column] != null && content[row, column].Position.Row != row)
						return null;
					return content[row, column];
				}
			}

			#endregion

			#region IEnumerator Members

			object System.Collections.IEnumerator.Current
			{
				get { return Current; }
			}

			#endregion

			#region Properties

			internal int FirstRow
			{
				get { return firstRow; }
			}

			internal int FirstColumn
			{
				get { return firstColumn; }
			}

			internal int LastRow
			{
				get { return lastRow; }
			}

			internal int LastColumn
			{
				get { return lastColumn; }
			}

			#endregion
			#region Methods

			/// <summary>
			/// Returns an enumerator that iterates through the collection.
			/// </summary>
			/// <returns>
			/// A <see cref="T:System.Collections.Generic.IEnumerator`1"/> that can be used to iterate through the collection.
			/// </returns>
			public IEnumerator<Cell> GetEnumerator()
			{
				// The range is its own enumerator, so iterating it a second time continues from
				// the current position unless Reset is called first.
				return this;
			}

			/// <summary>
			/// Returns an enumerator that iterates through a collection.
			/// </summary>
			/// <returns>
			/// An <see cref="T:System.Collections.IEnumerator"/> object that can be used to iterate through the collection.
			/// </returns>
			System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
			{
				return GetEnumerator();
			}

			#endregion
		}

		/// <summary>
		/// Holds a shared formula's text and the cell range it covers, plus the offset of one
		/// dependent cell from the range's first cell. That offset is used to move relative
		/// references when the formula is reused.
		/// </summary>
		public class RangeOffset
		{
			/// <summary>
			/// Used when a dependent cell names a shared index that has not been registered. Its
			/// formula is empty, so IsValid is false.
			/// </summary>
			public static RangeOffset Empty = new RangeOffset(default(Cell.CellPosition), default(Cell.CellPosition), string.Empty);
			private Cell.CellPosition first;
			private Cell.CellPosition last;
			private string formula;

			/// <summary>
			/// Set by Shift. They stay 0 until Shift is called, so IsOrigin is then true.
			/// </summary>
			private int rowOffset;
			private int columnOffset;
			private bool outOfRange;

			public RangeOffset(Cell.CellPosition first, Cell.CellPosition last, string formula)
			{
				this.first = first;
				this.last = last;
				this.formula = formula;
			}

			public Cell.CellPosition FromCell
			{
				get { return first; }
			}

			public Cell.CellPosition ToCell
			{
				get { return last; }
			}

			public string Formula
			{
				get { return formula; }
			}

			/// <summary>
			/// Example: a range starting at (Row 1, Column 1) and a position (Row 4, Column 1) give
			/// rowOffset 3 and columnOffset 0. outOfRange is set only when the position lies beyond
			/// the last row or last column.
			/// </summary>
			public void Shift(Cell.CellPosition position)
			{
				rowOffset = position.Row - first.Row;
				columnOffset = position.Column - first.Column;
				outOfRange = position.Row > last.Row || position.Column > last.Column;
			}

			/// <summary>
			/// Requires formula text, both ends being full cell references, and a last Shift that
			/// stayed within the range.
			/// </summary>
			public bool IsValid
			{
				get { return !string.IsNullOrEmpty(formula) && first.IsCell && last.IsCell && !outOfRange; }
			}

			/// <summary>
			/// True for the cell at the range's first position, where references need no moving.
			/// </summary>
			public bool IsOrigin
			{
				get { return rowOffset == 0 && columnOffset == 0; }
			}

			/// <summary>
			/// Moves only the relative parts of a reference. Fully absolute references stay as they
			/// are. With rowOffset 3, a reference that is relative in rows only moves down three
			/// rows and keeps its column.
			/// </summary>
			public void ApplyTo(ref Cell.CellPosition position)
			{
				if (position.IsAbsolute)
					return;

				if (!position.IsColumnAbsolute)
					position.Column += columnOffset;

				if (!position.IsRowAbsolute)
					position.Row += rowOffset;
			}

			public override string ToString()
			{
				// Example: formula "A1+1" with offsets 3 and 0 gives "A1+1;<3:0>".
				return string.Format("{0};<{1}:{2}>", formula, rowOffset, columnOffset);
			}
		}
		#endregion

		#region Fields

		/// <summary>
		/// Used when the sheet format gives no default, and when padding lists or measuring past
		/// their end.
		/// </summary>
		private const double FallbackRowHeight = 12.75;
		private const double FallbackColumnWidth = 9.38;

		/// <summary>
		/// Widths are stored already scaled by ScaleSize. Row heights are stored as read, without
		/// scaling.
		/// </summary>
		private readonly List<double> columnWidths = new List<double>();
		private readonly List<double> rowHeights = new List<double>();
		/// <summary>
		/// Zero-based [row, column] grid. Every slot covered by a merged area holds the same Cell
		/// as its first slot.
		/// </summary>
		private readonly Collections.CellGrid<Cell> content = new Collections.CellGrid<Cell>();
		/// <summary>
		/// Ends of the sheet's data range. GetBounds and HasDataRange use them only when both ends
		/// are of the same kind: row, column or cell.
		/// </summary>
		private readonly Cell.CellPosition startCell;
		private readonly Cell.CellPosition endCell;

		private int lastColumn;
		/// <summary>
		/// -1 means no cell has been loaded; SplitIntoPages returns no pages in that case.
		/// </summary>
		private int lastRow = -1;

		private bool rightToLeft;
		private bool doubleSized;
		private readonly string name;
		private readonly Dalronia.Packaging.PackagePart part;
		private PageLayout2 layout;

		private List<ImageItem> images = new List<ImageItem>();

		private readonly Dalronia.Layout.Formatting.WorkbookLayout workbook;

		/// <summary>
		/// Defaults read from the sheet format. They start as NaN and are replaced by the fallbacks
		/// when the sheet gives none.
		/// </summary>
		private double defaultRowHeight;
		private double defaultColumnWidth;
		/// <summary>
		/// Maps a shared-formula index to its RangeOffset while formulas are parsed. LoadFromXml
		/// sets it to null after that pass.
		/// </summary>
		private Dalronia.Collections.TagMap<int, RangeOffset> sharedFormulas = new Dalronia.Collections.TagMap<int, RangeOffset>();
		#endregion
		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="CellGrid"/> class.
		/// </summary>
		/// <param name="name">The worksheet name.</param>
		/// <param name="part">The worksheet package part.</param>
		/// <param name="dataRange">The default sheet's data range string.</param>
		/// <param name="workbook">The containing <see cref="WorkbookLayout"/></param>
		public CellGrid(string name, Packaging.PackagePart part, string dataRange, WorkbookLayout workbook)
		{
			this.name = name;
			this.part = part;
			// The parse result is not checked; a range that does not parse leaves ends that
			// HasDataRange and GetBounds do not accept as a data range.
			Cell.TryParseRange(dataRange, out startCell, out endCell);
			this.workbook = workbook;
		}

		#endregion
		#region Properties

		/// <summary>
		/// Gets the sheet columns' widths.
		/// </summary>
		/// <value>The columns widths.</value>
		public System.Collections.Generic.List<double> ColumnWidths
		{
			get { return columnWidths; }
		}

		/// <summary>
		/// Gets the sheet rows' heights.
		/// </summary>
		/// <value>The rows heights.</value>
		public System.Collections.Generic.List<double> RowHeights
		{
			get { return rowHeights; }
		}

		/// <summary>
		/// Gets the content.
		/// </summary>
		/// <value>The content.</value>
		public Dalronia.Collections.CellGrid<Cell> Content
		{
			get { return content; }
		}

		/// <summary>
		/// Gets the data start point.
		/// </summary>
		public Cell.CellPosition StartCell
		{
			get { return startCell; }
		}

		/// <summary>
		/// Gets the data end point.
		/// </summary>
		public Cell.CellPosition EndCell
		{
			get { return endCell; }
		}

		/// <summary>
		/// Gets the index of the last sheet column.
		/// </summary>
		/// <value>The last column index.</value>
		public int LastColumn
		{
			get { return lastColumn; }
		}

		/// <summary>
		/// Gets a value indicating whether sheet is right to left.
		/// </summary>
		/// <value><c>true</c> if the sheet is right to left.</value>
		public bool RightToLeft
		{
			get { return rightToLeft; }
		}

		/// <summary>
		/// Gets a value indicating whether column widths are doubled.
		/// </summary>
		/// <value><c>true</c> if column widths are doubled.</value>
		public bool IsDoubleSized
		{
			get { return doubleSized; }
		}

		/// <summary>
		/// Gets the index of the last sheet row.
		/// </summary>
		/// <value>The last row index.</value>
		public int LastRow
		{
			get { return lastRow; }
		}

		/// <summary>
		/// Gets the sheet name.
		/// </summary>
		/// <value>The sheet name.</value>
		public string Name
		{
			get { return name; }
		}

		/// <summary>
		/// Gets the containing <see cref="WorkbookLayout"/>
		/// </summary>
		public WorkbookLayout Document
		{
			get { return workbook; }
		}

		#endregion
		#region Methods

		/// <summary>
		/// Divide the area on separate pages
		/// </summary>
		/// <returns>A collection of page ranges</returns>
		public System.Collections.Generic.List<CellGrid.CellRangeEnumerator> SplitIntoPages()
		{
			// No cells were loaded. Returning here also avoids using layout, which is not built
			// when the sheet has neither data nor drawing.
			if (lastRow == -1)
				return new System.Collections.Generic.List<CellGrid.CellRangeEnumerator>();

			var pages = new System.Collections.Generic.List<CellGrid.CellRangeEnumerator>();
			var columnBreaks = new System.Collections.Generic.List<System.Int32>();
			var rowBreaks = new System.Collections.Generic.List<System.Int32>();

			// Usable width is taken from layout.Page and layout.Margins; the same is done for the
			// height below.
			double pageWidth = layout.Page.Get(Side.Left) - layout.Margins.Get(Side.Left);
			double size = 0;
			int breakIndex = 0;

			int fromColumn, toColumn, fromRow, toRow;

			// The print area is either the data range or the whole loaded sheet, clipped to the
			// sizes that exist.
			GetBounds(out fromColumn, out toColumn, out fromRow, out toRow);
			toColumn = Math.Min(toColumn, columnWidths.Count - 1);
			toRow = Math.Min(toRow, rowHeights.Count - 1);

			// Each entry in columnBreaks is the last column of a page. The leading fromColumn - 1
			// lets page n span from entry n-1 + 1 to entry n.
			columnBreaks.Add(fromColumn - 1);
			for (int column = fromColumn; column <= toColumn; column++)
			{
				size += columnWidths[column];

				// A break is needed when the accumulated width exceeds the page or when a manual
				// break is reached. Example: page width 100 and widths 40, 50, 30, 70 with no
				// manual break give breaks -1, 1, 3, so the pages are columns 0–1 and 2–3.
				if (size > pageWidth || column == layout.ColumnBreaks[breakIndex])
				{
					// A break right after the previous one would make an empty page. A single
					// column wider than the page is therefore kept alone, and it is broken off at
					// the next column.
					if (columnBreaks[columnBreaks.Count - 1] == column - 1)
						continue;

					columnBreaks.Add(column - 1);
					size = columnWidths[column];
				}

				// Moves to the next manual break once the current one is passed, and stays on the
				// last one.
				if (column == layout.ColumnBreaks[breakIndex] && breakIndex < layout.ColumnBreaks.Count - 1)
					breakIndex++;
			}

			// The end of the area closes the last page.
			columnBreaks.Add(toColumn);

			size = 0;
			breakIndex = 0;
			var pageHeight = layout.Page.Get(Side.Bottom) - layout.Margins.Get(Side.Bottom);
			rowBreaks.Add(fromRow - 1);
			for (int row = fromRow; row <= toRow; row++)
			{
				size += rowHeights[row];

				if (size > pageHeight || row == layout.RowBreaks[breakIndex])
				{
					if (rowBreaks[rowBreaks.Count - 1] == row - 1)
						continue;

					rowBreaks.Add(row - 1);
					size = rowHeights[row];
				}

				if (row == layout.RowBreaks[breakIndex] && breakIndex < layout.RowBreaks.Count - 1)
					breakIndex++;
			}
			rowBreaks.Add(toRow);

			// For every interior column break, a merged cell that crosses the break is cut. Its
			// part to the right of the break becomes a new Cell, so each page holds its own
			// visible piece.
			for (System.Int32 pageColumn = 1; pageColumn < columnBreaks.Count; pageColumn++)
			{
				for (System.Int32 row = 0; row <= LastRow; row++)
				{
					int breakColumn = columnBreaks[pageColumn];

					// The last break is skipped because nothing lies beyond the area's end. A cell
					// that ends exactly at the break needs no cut.
					if (content[row, breakColumn] != null && content[row, breakColumn].ColumnSpan != 1 && pageColumn != columnBreaks.Count - 1 && content[row, breakColumn].Position.Column + content[row, breakColumn].ColumnSpan - 1 != breakColumn)
					{
						var element = new StyledElement(content[row, breakColumn].Content.Name, content[row, breakColumn].Content.Parent, content[row, breakColumn].Content.Tree);
						// Example: a cell starting at column 1 with ColumnSpan 4, cut at break 2,
						// gives a new cell at column 3 with span 4 - 2 + 1 - 1 = 2, covering
						// columns 3–4.
						var splitCell = new Cell(new Cell.CellPosition { Column = breakColumn + 1, Row = content[row, breakColumn].Position.Row }, element)
													{
														RowSpan = content[row, breakColumn].RowSpan,
														ColumnSpan = content[row, breakColumn].ColumnSpan - breakColumn + content[row, breakColumn].Position.Column - 1
													};

						// Every slot right of the break, over the cell's full row span, now points
						// at the new piece.
						for (System.Int32 column = breakColumn + 1; column < content[row, breakColumn].Position.Column + content[row, breakColumn].ColumnSpan; column++)
						{
							for (System.Int32 spanRow = content[row, breakColumn].Position.Row; spanRow < content[row, breakColumn].Position.Row + content[row, breakColumn].RowSpan; spanRow++)
							{
								content[spanRow, column] = splitCell;
							}
						}
					}
				}
			}

			// Same cut for row breaks. It runs after the column cuts, so pieces created there can
			// be cut again by rows.
			for (System.Int32 pageRow = 1; pageRow < rowBreaks.Count; pageRow++)
			{
				for (System.Int32 column = 0; column <= LastColumn; column++)
				{
					int breakRow = rowBreaks[pageRow];

					if (content[breakRow, column] != null && content[breakRow, column].RowSpan != 1 && pageRow != rowBreaks.Count - 1 && content[breakRow, column].Position.Row + content[breakRow, column].RowSpan - 1 != breakRow)
					{
						var element = new StyledElement(content[breakRow, column].Content.Name, content[breakRow, column].Content.Parent, content[breakRow, column].Content.Tree);
						// Example: a cell at row 0 with RowSpan 5, cut at break 1, gives a new
						// cell at row 2 with RowSpan 5 - 1 + 0 - 1 = 3, covering rows 2–4.
						var splitCell = new Cell(new Cell.CellPosition { Column = content[breakRow, column].Position.Column, Row = breakRow + 1 }, element)
													{
														RowSpan = content[breakRow, column].RowSpan - breakRow + content[breakRow, column].Position.Row - 1,
														ColumnSpan = content[breakRow, column].ColumnSpan
													};

						for (System.Int32 row = breakRow + 1; row < content[breakRow, column].Position.Row + content[breakRow, column].RowSpan; row++)
						{
							for (System.Int32 spanColumn = content[breakRow, column].Position.Column; spanColumn < content[breakRow, column].Position.Column + content[breakRow, column].ColumnSpan; spanColumn++)
							{
								content[row, spanColumn] = splitCell;
							}
						}
					}
				}
			}

			// Pages are ordered by column strip first, listing all row pages of one strip before
			// moving to the next.
			for (System.Int32 pageColumn = 1; pageColumn < columnBreaks.Count; pageColumn++)
			{
				for (System.Int32 pageRow = 1; pageRow < rowBreaks.Count; pageRow++)
				{
					pages.Add(new CellRangeEnumerator(content, rowBreaks[pageRow - 1] + 1, rowBreaks[pageRow], columnBreaks[pageColumn - 1] + 1, columnBreaks[pageColumn]));
				}
			}

			return pages;
		}

		internal void GetBounds(out int firstColumn, out int lastColumn, out int firstRow, out int lastRow)
		{
			// Defaults to the whole loaded sheet from 0 to the last loaded row and column.
			lastRow = LastRow;
			firstRow = 0;
			lastColumn = LastColumn;
			firstColumn = 0;

			// Min and max put reversed ends in order. Example: rows 5 and 2 give 2..5. Whole-row
			// or whole-column ranges narrow only their own axis.
			if (StartCell.IsRow && EndCell.IsRow)
			{
				firstRow = Math.Min(StartCell.Row, EndCell.Row);
				lastRow = Math.Max(StartCell.Row, EndCell.Row);
			}
			else if (StartCell.IsColumn && EndCell.IsColumn)
			{
				firstColumn = Math.Min(StartCell.Column, EndCell.Column);
				lastColumn = Math.Max(StartCell.Column, EndCell.Column);
			}
			else if (StartCell.IsCell && EndCell.IsCell)
			{
				firstRow = Math.Min(StartCell.Row, EndCell.Row);
				lastRow = Math.Max(StartCell.Row, EndCell.Row);
				firstColumn = Math.Min(StartCell.Column, EndCell.Column);
				lastColumn = Math.Max(StartCell.Column, EndCell.Column);
			}
		}

		/// <summary>
		/// Check data area
		/// </summary>
		private bool HasDataRange()
		{
			// Uses the same three cases as GetBounds.
			return (StartCell.IsRow && EndCell.IsRow) ||
			       (StartCell.IsColumn && EndCell.IsColumn) ||
			       (StartCell.IsCell && EndCell.IsCell);
		}

		/// <summary>
		/// Loads the worksheet content.
		/// </summary>
		public void LoadFromXml()
		{
			Xml.IXmlNode columns = null;
			Xml.IXmlNode sheetData = null;
			Xml.IXmlNode drawing = null;
			Xml.IXmlNode pageMargins = null;
			Xml.IXmlNode pageSetup = null;
			Xml.IXmlNode headerFooter = null;
			Xml.IXmlNode mergeCells = null;
			Xml.IXmlNode rowBreaks = null;
			Xml.IXmlNode columnBreaks = null;
			Xml.IXmlNode sheetFormat = null;
			Xml.IXmlNode sheetViews = null;
			Xml.IXmlNode sheetProperties = null;

			// Picks the top-level child nodes by name id. The nodes for columns and sheetData are
			// kept only when they have children.
			foreach (Xml.IXmlNode node in part.XmlContent.Children)
			{
				switch (node.Name.Id)
				{
					case 184550301:
						columnBreaks = node;
						break;
					case 184550338:
						if (node.Children != null && node.Children.Count > 0)
							columns = node;
						break;
					case 184551076:
						drawing = node;
						break;
					case 184551847:
						headerFooter = node;
						break;
					case 184552744:
						mergeCells = node;
						break;
					case 184553287:
						pageMargins = node;
						break;
					case 184553300:
						pageSetup = node;
						break;
					case 184553862:
						rowBreaks = node;
						break;
					case 184554132:
						if (node.Children != null && node.Children.Count > 0)
							sheetData = node;
						break;
					case 184554133:
						break;
					case 184554134:
						sheetFormat = node;
						break;
					case 184554141:
						sheetProperties = node;
						break;
					case 184554145:
						sheetViews = node;
						break;
				}
			}

			// Without data and without drawings nothing else is read, and layout stays null.
			if (sheetData == null && drawing == null)
			{
				return;
			}

			if (sheetViews != null && sheetViews.Children != null && sheetViews.Children.Count > 0)
			{
				// Only the last sheet view is read for the right-to-left and doubled-width flags.
				// These must be set before any widths are scaled.
				var sheetView = sheetViews.Children[sheetViews.Children.Count - 1];
				if (sheetView.Attributes[4461] != null && sheetView.Attributes[4461].Type == Xml.AttributeValueType.True)
					rightToLeft = true;
				if (sheetView.Attributes[4813] != null && sheetView.Attributes[4813].Type == Xml.AttributeValueType.True)
					doubleSized = true;
			}

			// Defaults must be known before the first SetRowHeight call, because padding uses
			// defaultRowHeight.
			defaultRowHeight = Double.NaN;
			defaultColumnWidth = Double.NaN;

			if (sheetFormat != null)
			{
				var rowHeight = sheetFormat.Attributes.Get(1431) as NumberAttribute;

				if (rowHeight != null)
					defaultRowHeight = rowHeight.Number;

				var columnWidth = sheetFormat.Attributes.Get(1422) as NumberAttribute;
				if (columnWidth != null)
					defaultColumnWidth = columnWidth.Number;
			}

			if (Double.IsNaN(defaultRowHeight))
				defaultRowHeight = FallbackRowHeight;

			if (Double.IsNaN(defaultColumnWidth))
				defaultColumnWidth = FallbackColumnWidth;

			// Merge ranges are keyed by their first cell so that the matching cell node below can
			// take the spans.
			var merged = new Collections.TagMap<Cell.CellPosition, Cell>();

			if (mergeCells != null)
				foreach (Xml.IXmlNode mergeCell in mergeCells.Children)
				{
					var reference = mergeCell.Attributes[4309];
					if (reference == null)
						continue;

					Cell.CellPosition first, last;

					if (!Cell.TryParseRange(reference.ToString(), out first, out last))
						continue;

					// Example: a merge of A1:B2 gives RowSpan 2 and ColumnSpan 2.
					var mergedCell = new Cell(first, null) { RowSpan = last.Row - first.Row + 1, ColumnSpan = last.Column - first.Column + 1 };

					merged[first] = mergedCell;
				}

			if (sheetData != null)
				foreach (Xml.IXmlNode rowNode in sheetData.Children)
				{
					// The row number attribute is 1-based, while rowIndex and cell positions are
					// 0-based. A row without a number gets -1; its height is ignored and its cells
					// are not checked against it.
					var rowNumber = rowNode.Attributes.Get(4254) as NumberAttribute;
					int rowIndex = -1;
					if (rowNumber != null)
					{
						rowIndex = (int)rowNumber.Number - 1;
					}

					if (rowIndex != -1)
					{
						var height = rowNode.Attributes.Get(2578) as NumberAttribute;
						if (height != null)
							SetRowHeight(height.Number, rowIndex);
					}

					if (rowNode.Children == null || rowNode.Children.Count == 0)
						continue;

					foreach (Xml.IXmlNode cellNode in rowNode.Children)
					{
						var reference = cellNode.Attributes.Get(4254);
						var position = Cell.ParseReference(reference.ToString());

						if (rowIndex != -1)
						{
							// Skips a cell whose reference names a different row from its row
							// node.
							if (rowIndex != position.Row)
								continue;
						}

						Cell mergedCell;
						merged.TryGetValue(position, out mergedCell);

						// A slot already taken by a merged cell means this node lies inside a
						// merged area, so it is ignored. A single-slot cell there can be replaced.
						if (content[position.Row, position.Column] == null || content[position.Row, position.Column].ColumnSpan <= 1 && content[position.Row, position.Column].RowSpan <= 1)
						{
							int columnSpan = 1;
							int rowSpan = 1;

							if (mergedCell != null)
							{
								columnSpan = mergedCell.ColumnSpan;
								rowSpan = mergedCell.RowSpan;
							}

							// The last row and last column take the far edge of the merged span
							// into account.
							content[position.Row, position.Column] = new Cell(position, cellNode) { RowSpan = rowSpan, ColumnSpan = columnSpan };
							lastColumn = Math.Max(position.Column + columnSpan - 1, lastColumn);
							lastRow = Math.Max(position.Row + rowSpan - 1, lastRow);

							// Fills every covered slot with the same Cell. Example: A1:B2 fills
							// (0,0), (0,1), (1,0) and (1,1).
							for (System.Int32 row = position.Row; row < position.Row + rowSpan; row++)
							{
								for (System.Int32 column = position.Column; column < position.Column + columnSpan; column++)
								{
									content[row, column] = content[position.Row, position.Column];
								}
							}
						}

					}
				}

			// Only each cell's first slot is parsed. The order is row by row, so a cell that
			// registers a shared formula is reached before dependents that come after it in that
			// order.
			for (int row = 0; row <= LastRow; row++)
			{
				for (int column = 0; column <= LastColumn; column++)
				{
					if (content[row, column] == null || row != content[row, column].Position.Row || column != content[row, column].Position.Column)
						continue;

					content[row, column].Formula = ParseFormula(content[row, column], this);
				}
			}

			// The shared-formula table is only needed during the parse pass above.
			sharedFormulas = null;
			// Pads heights through the last row with the sheet default.
			if (rowHeights.Count <= lastRow)
				SetRowHeight(defaultRowHeight, lastRow);

			if (columns != null)
			{
				foreach (Xml.IXmlNode columnNode in columns.Children)
				{
					NumberAttribute min = columnNode.Attributes[3392] as NumberAttribute;
					NumberAttribute max = columnNode.Attributes[3303] as NumberAttribute;
					NumberAttribute width = columnNode.Attributes[5996] as NumberAttribute;

					if (min == null || max == null || min.Number > max.Number || width == null)
						continue;

					// Column entries give a 1-based inclusive min..max. Example: min 2 and max 4
					// set columns 1–3. Columns past lastColumn are not set.
					for (int column = (int)min.Number - 1; column < (int)max.Number && column <= lastColumn; column++)
						SetColumnWidth(width.Number, column);
				}

				// Without any column entries, only the fallback padding up to lastColumn is used.
				if (columnWidths.Count <= lastColumn)
					SetColumnWidth(FallbackColumnWidth, lastColumn);
			}
			else
			{
				SetColumnWidth(FallbackColumnWidth, lastColumn);
			}

			// The layout is built after sizes are known and before drawings, which can extend the
			// sheet.
			layout = new PageLayout2(this, sheetProperties, pageMargins, pageSetup, headerFooter, rowBreaks, columnBreaks, workbook.Document2.Package.Styles);

			if (drawing != null)
			{
				// The drawing is found through its relationship id in this part's relationships.
				Xml.IAttribute relationId = drawing.Attributes[285215287];

				if (relationId != null)
					LoadDrawing(relationId.ToString());
			}
		}

		private void LoadDrawing(string relationId)
		{
			Dalronia.Packaging.PackagePart drawingPart = null;
			// If several relationships match, the last one found is used.
			foreach (System.Collections.Generic.KeyValuePair<string, Dalronia.Packaging.PackageRelationship> relationship in part.Relationships)
			{
				if (relationship.Key == relationId)
				{
					drawingPart = relationship.Value.GetTargetPart();
				}
			}

			if (drawingPart == null)
				return;

			// Handles three anchor forms: one cell marker plus an extent, an absolute position
			// plus an extent, and a pair of cell markers. Each one yields a rectangle and the
			// cells it covers.
			foreach (StyledElement anchor in drawingPart.XmlContent.Children)
			{
				switch (anchor.Name.LocalNameId)
				{
					case 3785:
						{
							var fromMarker = anchor.FindChild(637536502);
							var extent = anchor.FindChild(637536123);

							if (fromMarker == null || extent == null)
								continue;

							double left, top, right, bottom;

							// Marker children give column, row and the offsets inside the cell.
							// The top-left corner is computed from the current sizes.
							GetAnchorPosition(fromMarker.FindChild(637535132), fromMarker.FindChild(637538691), fromMarker.FindChild(637535147), fromMarker.FindChild(637538710), out left, out top);

							var picture = anchor.FindChild(637538231);
							var shape = anchor.FindChild(637536574);

							Xml.Attributes.NumberAttribute width = (Xml.Attributes.NumberAttribute)extent.Attributes[1278];
							Xml.Attributes.NumberAttribute height = (Xml.Attributes.NumberAttribute)extent.Attributes[1284];

							// The extent is divided by the same 12700 divisor that
							// GetAnchorPosition applies to cell offsets, so it adds directly to
							// the corner position.
							right = left + width.Number / 12700;
							bottom = top + height.Number / 12700;

							// Columns use the scaled fallback because the widths in the list are
							// scaled, while rows use the plain fallback height.
							var startColumn = FindIndex(columnWidths, left, ScaleSize(FallbackColumnWidth));
							var endColumn = FindIndex(columnWidths, right, ScaleSize(FallbackColumnWidth));

							var startRow = FindIndex(rowHeights, top, FallbackRowHeight);
							var endRow = FindIndex(rowHeights, bottom, FallbackRowHeight);

							// When the sheet has no data range, it is extended so that the image's
							// last cell exists and falls inside the printed area.
							if (!HasDataRange())
							{
								if (LastColumn < endColumn || LastRow < endRow)
								{
									EnsureCellAt(new Cell.CellPosition { Row = endRow, Column = endColumn });
								}
							}

							// A picture child is preferred over a shape child.
							images.Add(new ImageItem(top, left, right - left, bottom - top, startRow, startColumn, endRow, endColumn, picture ?? shape));
						}
						break;
					case 8:
						{
							var position = anchor.FindChild(637538293);
							var extent = anchor.FindChild(637536123);

							if (position == null || extent == null)
								continue;

							var picture = anchor.FindChild(637538231);
							var shape = anchor.FindChild(637536574);

							Xml.Attributes.NumberAttribute x = (Xml.Attributes.NumberAttribute)position.Attributes[6057];
							Xml.Attributes.NumberAttribute y = (Xml.Attributes.NumberAttribute)position.Attributes[6091];
							Xml.Attributes.NumberAttribute width = (Xml.Attributes.NumberAttribute)extent.Attributes[1278];
							Xml.Attributes.NumberAttribute height = (Xml.Attributes.NumberAttribute)extent.Attributes[1284];

							double left, top, right, bottom;

							// This form gives its corner directly, so it does not depend on column
							// or row sizes.
							left = x.Number / 12700;
							top = y.Number / 12700;
							right = left + width.Number / 12700;
							bottom = top + height.Number / 12700;

							var startColumn = FindIndex(columnWidths, left, ScaleSize(FallbackColumnWidth));
							var endColumn = FindIndex(columnWidths, right, ScaleSize(FallbackColumnWidth));

							var startRow = FindIndex(rowHeights, top, FallbackRowHeight);
							var endRow = FindIndex(rowHeights, bottom, FallbackRowHeight);

							if (!HasDataRange())
							{
								if (LastColumn < endColumn || LastRow < endRow)
								{
									EnsureCellAt(new Cell.CellPosition { Row = endRow, Column = endColumn });
								}
							}

							images.Add(new ImageItem(top, left, right - left, bottom - top, startRow, startColumn, endRow, endColumn, picture ?? shape));
						}
						break;
					case 5675:
						{
							var fromMarker = anchor.FindChild(637536502);
							var toMarker = anchor.FindChild(637539815);

							if (fromMarker == null || toMarker == null)
								continue;

							double left, top, right, bottom;

							// The end corner comes from the second marker, in the same way as the
							// start.
							GetAnchorPosition(fromMarker.FindChild(637535132), fromMarker.FindChild(637538691), fromMarker.FindChild(637535147), fromMarker.FindChild(637538710), out left, out top);
							GetAnchorPosition(toMarker.FindChild(637535132), toMarker.FindChild(637538691), toMarker.FindChild(637535147), toMarker.FindChild(637538710), out right, out bottom);

							var picture = anchor.FindChild(637538231);
							var shape = anchor.FindChild(637536574);

							var startColumn = FindIndex(columnWidths, left, ScaleSize(FallbackColumnWidth));
							var endColumn = FindIndex(columnWidths, right, ScaleSize(FallbackColumnWidth));

							var startRow = FindIndex(rowHeights, top, FallbackRowHeight);
							var endRow = FindIndex(rowHeights, bottom, FallbackRowHeight);

							if (!HasDataRange())
							{
								if (LastColumn < endColumn || LastRow < endRow)
								{
									EnsureCellAt(new Cell.CellPosition { Row = endRow, Column = endColumn });
								}
							}

							images.Add(new ImageItem(top, left, right - left, bottom - top, startRow, startColumn, endRow, endColumn, picture ?? shape));
						}
						break;
				}
			}
		}

		private static int FindIndex(System.Collections.Generic.List<double> sizes, double offset, double defaultSize)
		{
			// Returns the index of the first entry whose running total reaches the offset. Past
			// the list's end it counts further entries of defaultSize. Example: sizes 10, 20 with
			// offset 25 give 1. With offset 50 and a default of 5, the result is 5.
			double total = 0;
			int index = 0;
			for (; index < sizes.Count; index++)
			{
				total += sizes[index];
				if (total >= offset)
				{
					return index;
				}
			}

			// The first index past the list covers total..total + defaultSize.
			total += defaultSize;

			for (; total < offset; total += defaultSize)
			{
				index++;
			}

			return index;
		}

		private void GetAnchorPosition(StyledElement columnElement, StyledElement rowElement, StyledElement columnOffsetElement, StyledElement rowOffsetElement, out double x, out double y)
		{
			// A missing number gives -1, which leaves the loops below empty.
			var column = ReadNumber(columnElement);
			var row = ReadNumber(rowElement);
			var columnOffset = ReadNumber(columnOffsetElement);
			var rowOffset = ReadNumber(rowOffsetElement);

			x = 0;
			// Adds the widths of all columns before the marker. A fallback width is appended when
			// the list runs out, so that the loop never indexes past its end.
			for (int index = 0; index < column; index++)
			{
				if (index == columnWidths.Count)
				{
					SetColumnWidth(FallbackColumnWidth, index);
				}

				x += columnWidths[index];
			}

			// Offsets inside the cell are divided by 12700 before being added.
			x += columnOffset / 12700d;

			y = 0;
			for (int index = 0; index < row; index++)
			{
				if (index == rowHeights.Count)
				{
					SetRowHeight(FallbackRowHeight, index);
				}
				y += rowHeights[index];
			}

			y += rowOffset / 12700d;
		}

		private static int ReadNumber(StyledElement element)
		{
			// The element's text child holds the number; without it the result is -1.
			var text = element.FindChild(1) as XmlText;

			if (text == null)
				return -1;

			// Text that is not an integer makes Int32.Parse throw.
			return Int32.Parse(text.Text.Trim());
		}

		private Dalronia.Charting.Xlsx.Formulas.FormulaToken ParseFormula(Cell cell, CellGrid sheet)
		{
			string formula, value;
			RangeOffset offset;

			// Fills the formula text, the cached value and any shared-formula offset for this
			// cell.
			ReadCellContent(cell, out formula, out value, out offset);

			if (formula != null)
				return Dalronia.Charting.Xlsx.Formulas.FormulaParser.Parse(formula, value, sheet, offset, new FormulaContext());

			return null;
		}

		internal void ReadCellContent(Cell cell, out string formula, out string value, out RangeOffset offset)
		{
			formula = null;
			value = null;
			offset = null;

			if (cell == null)
				return;

			foreach (Xml.IXmlNode node in cell.Content.Children)
			{
				if (node.Name.ToString() == "f")
				{
					// The formula text is the first child of the formula node; it is empty for
					// dependent cells of a shared formula.
					if (node.Children.Count > 0)
						formula = node.Children[0].ToString();

					var type = node.Attributes[5302];
					var sharedIndex = node.Attributes[4877] as Xml.Attributes.NumberAttribute;

					// Only shared formulas with an index go through the table.
					if (type != null && type.Type == Xml.AttributeValueType.Shared && sharedIndex != null)
					{
						var reference = node.Attributes[4309];

						if (reference != null)
						{
							Cell.CellPosition first, last;
							Cell.TryParseRange(reference.ToString(), out first, out last);

							// A node with a range registers the shared formula. If the index is
							// already registered, the first registration is kept.
							if (!sharedFormulas.ContainsKey((int)sharedIndex.Number))
								sharedFormulas[(int)sharedIndex.Number] = new RangeOffset(first, last, formula);
						}
						else
						{
							// A dependent cell takes the registered formula shifted to its own
							// position. An unknown index gets RangeOffset.Empty and so an empty
							// formula.
							if (!sharedFormulas.TryGetValue((int)sharedIndex.Number, out offset))
								offset = RangeOffset.Empty;
							else
								offset.Shift(cell.Position);

							formula = offset.Formula;
						}
					}
				}

				// A cached value is read only when the value node has exactly one child.
				if (node.Name.ToString() == "v" && node.Children.Count == 1)
				{
					var cellType = cell.Content.Attributes[5302];

					// Shared-string cells store an index, which is resolved through
					// workbook.NodesById. Text that is not a number leaves value null.
					if (cellType != null && cellType.Type == Xml.AttributeValueType.SharedString)
					{
						int index = 0;
						if (Int32.TryParse(node.Children[0].ToString(), out index))
						{
							value = workbook.NodesById[index].Children[0].ToString();
						}
					}
					else
					{
						value = node.Children[0].ToString();
					}
				}
			}
		}

		private void SetRowHeight(double height, int row)
		{
			// Grows the list with defaultRowHeight up to row before setting the height, so any row
			// index can be set directly.
			if (rowHeights.Count <= row)
			{
				for (int i = rowHeights.Count; i <= row; i++)
					rowHeights.Add(defaultRowHeight);
			}
			rowHeights[row] = height;
		}

		private void SetColumnWidth(double width, int column)
		{
			if (columnWidths.Count <= column)
			{
				// Padding uses the scaled fallback, while the requested width is scaled below.
				for (int i = columnWidths.Count; i <= column; i++)
					columnWidths.Add(ScaleSize(FallbackColumnWidth));
			}

			columnWidths[column] = ScaleSize(width);
		}

		private double ScaleSize(double size)
		{
			// Converts a width to the stored unit; doubled-width sheets double it.
			size *= 5.538461538461538;

			if (!IsDoubleSized)
				return size;

			return size * 2;
		}

		public CellRangeEnumerator GetRange(int firstRow, int lastRow, int firstColumn, int lastColumn)
		{
			// Rejects negative starts and ends past the grid's size. It does not check the order
			// of the bounds.
			if (firstRow < 0 || firstColumn < 0 || lastRow >= content.Rows || lastColumn >= content.Columns)
				throw new InvalidOperationException("Invalid range: out of boundary");

			return new CellRangeEnumerator(content, firstRow, lastRow, firstColumn, lastColumn);
		}

		public CellRangeEnumerator GetRange(string range, RangeOffset offset)
		{
			Cell.CellPosition first, last;
			// Returns null when the range text does not parse or its first end is neither a cell,
			// a row nor a column.
			if (Cell.TryParseRange(range, out first, out last))
			{
				if (offset != null)
				{
					// The offset is applied to local copies, so a shared formula's relative range
					// moves to the dependent cell.
					offset.ApplyTo(ref first);
					offset.ApplyTo(ref last);
				}
				if (first.IsCell)
				{
					return new CellRangeEnumerator(content, first.Row, last.Row, first.Column, last.Column);
				}
				else if (first.IsRow)
				{
					// Whole rows span all loaded columns, and whole columns span all loaded rows
					// below.
					return new CellRangeEnumerator(content, first.Row, last.Row, 0, LastColumn);
				}
				else if (first.IsColumn)
				{
					return new CellRangeEnumerator(content, 0, LastRow, first.Column, last.Column);
				}
			}
			return null;
		}

		public PageLayout2 Layout
		{
			get { return layout; }
		}

		public System.Collections.Generic.List<ImageItem> GetShapesInRange(CellRangeEnumerator range)
		{
			var shapes = new System.Collections.Generic.List<ImageItem>();
			foreach (ImageItem image in images)
			{
				// Includes an image when its cell rectangle overlaps the range on both axes, with
				// the edges counted. Example: range rows 0–9 and an image on rows 9–12 overlap.
				if (range.FirstColumn <= image.LastColumn && range.LastColumn >= image.FirstColumn && range.FirstRow <= image.LastRow && range.LastRow >= image.FirstRow)
					shapes.Add(image);
			}

			return shapes;
		}

		internal void EnsureCellAt(Cell.CellPosition position)
		{
			if (content[position.Row, position.Column] == null)
			{
				// A placeholder cell element is created with its style attribute set to 1.
				var element = new StyledElement(workbook.Settings.CellName, null, part.XmlContent.Content);

				element.Attributes[workbook.Settings.StyleKey] = new NumberAttribute(1.0d);
				content[position.Row, position.Column] = new Cell(position, element);
			}
			// A new last row gets the fallback height. A new last column gets a width only if none
			// exists yet.
			if (position.Row > lastRow)
			{
				lastRow = position.Row;
				SetRowHeight(FallbackRowHeight, lastRow);
			}
			if (position.Column > lastColumn)
			{
				lastColumn = position.Column;
				if (columnWidths.Count - 1 < lastColumn)
					SetColumnWidth(FallbackColumnWidth, lastColumn);
			}
		}

		#endregion

		#region IEnumerable<Cell> Members

		/// <summary>
		/// Returns an enumerator that iterates through the collection.
		/// </summary>
		/// <returns>
		/// A <see cref="T:System.Collections.Generic.IEnumerator`1"/> that can be used to iterate through the collection.
		/// </returns>
		public IEnumerator<Cell> GetEnumerator()
		{
			// Walks the whole underlying grid, not just the loaded bounds.
			return new CellRangeEnumerator(content, 0, content.Rows - 1, 0, content.Columns - 1);
		}

		/// <summary>
		/// Returns an enumerator that iterates through the <see cref="Dalronia.Collections.CellGrid{T}"/> object.
		/// </summary>
		/// <returns>
		/// A <see cref="T:System.Collections.IEnumerator"/> object that can be used to iterate through the <see cref="Dalronia.Collections.CellGrid{T}"/>.
		/// </returns>
		/// <exception cref="T:System.InvalidOperationException">The collection was modified after the enumerator was created. </exception>
		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
		#endregion
		#region Overrides of Object

		/// <summary>
		/// Returns a <see cref="T:System.String"/> that represents the current <see cref="System.Object"/>.
		/// </summary>
		/// <returns>
		/// A <see cref="T:System.String"/> that represents the current <see cref="System.Object"/>.
		/// </returns>
		public override string ToString()
		{
			// Shows 1-based row and column counts and the name. Example: last row 9, last column 2
			// and name "Data" give "10:3 'Data'".
			return string.Format("{0}:{1} '{2}'", LastRow + 1, LastColumn + 1, Name);
		}
		#endregion
	}
}
