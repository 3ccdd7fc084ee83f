/*
 * Records one table cell's grid position, spans and item, plus a height, an offset and a vertical
 * alignment. These start as the given height (NaN when omitted), zero and Top.
 */
using Dalronia.Formatting.Contents;

namespace Dalronia.Formatting.Layout
{
	internal class CellItem<T>
	{
		private readonly int row;
		private readonly int column;
		private int columnSpan;
		private int rowSpan;
		private readonly T item;
		private double height;
		private double offset;
		private CellVerticalAlign verticalAlign;

		public CellItem (int row, int column, int rowSpan, int columnSpan, T item, double initialHeight)
		{
			this.row = row;
			this.column = column;
			this.columnSpan = columnSpan;
			this.rowSpan = rowSpan;
			this.item = item;

			height = initialHeight;

			verticalAlign = CellVerticalAlign.Top;
		}

		public CellItem (int row, int column, int rowSpan, int columnSpan, T item)
			: this (row, column, rowSpan, columnSpan, item, double.NaN) { }

		public int Row
		{
			get { return row; }
		}

		public int Column
		{
			get { return column; }
		}

		public int ColumnSpan
		{
			get { return columnSpan; }
			set { columnSpan = value; }
		}

		public int RowSpan
		{
			get { return rowSpan; }
			set { rowSpan = value; }
		}

		public T Item
		{
			get { return item; }
		}

		public double Height
		{
			get { return height; }
			set { height = value; }
		}

		/// <summary>
		/// BaselineOffset and FixedOffset are views of the height field, so setting BaselineOffset
		/// also changes Height and what FixedOffset returns.
		/// </summary>
		public double BaselineOffset
		{
			get { return height; }
			set { height = value; }
		}

		public double FixedOffset
		{
			get { return height; }
		}

		public double Offset
		{
			get { return offset; }
			set { offset = value; }
		}

		public CellVerticalAlign VerticalAlign
		{
			get { return verticalAlign; }
			set { verticalAlign = value; }
		}

		public override string ToString ()
		{
			// Prints row:rowSpan, column:columnSpan, for example (2:1, 0:3) for a cell at row 2
			// that spans three columns.
			return string.Format ("({0}:{1}, {2}:{3})", row, rowSpan, column, columnSpan);
		}
	}
}
