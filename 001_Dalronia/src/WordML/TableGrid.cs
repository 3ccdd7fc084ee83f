/*
 * Collects the columns of a w:tblGrid element by building one GridColumn per w:gridCol child in
 * document order, and exposes them by list, by index and by count.
 */
namespace Dalronia.WordML
{
	using System;
	using System.Xml;
	using System.Collections;
	
	/// <summary>
	/// Summary description for tblGrid.
	/// </summary>
	internal class TableGrid
	{
		private ArrayList gridColumns;

		public TableGrid()
		{
			Reset();
		}

		public TableGrid(TableGrid other)
		{
			Reset();

			if (other == null)
			{
				return;
			}

			// The copy shares the other grid's list rather than copying it, so columns added to
			// either grid appear in both.
			gridColumns = other.GetGridColumns();
		}

		public TableGrid(WordMlReader reader)
		{
			Reset();

			ReadTableGrid(reader);
		}

		protected void ReadTableGrid(WordMlReader reader)
		{
			reader.MoveToElement();

			if (!reader.IsEmptyElement)
			{
				while (reader.Read() && (reader.NodeType != XmlNodeType.EndElement
					|| !reader.Name.Equals("w:tblGrid")))
				{
					switch (reader.Name)
					{
						case "w:gridCol":
							gridColumns.Add(new GridColumn(reader));
							break;
					}
				}
			}
		}

		public ArrayList GetGridColumns()
		{
			return gridColumns;
		}

		public GridColumn GetGridColumns(int index)
		{
			// Returns null if the item is not a GridColumn, and an index outside the list makes
			// the ArrayList indexer throw ArgumentOutOfRangeException.
			return gridColumns[index] as GridColumn;
		}

		public int GetGridColumnCount()
		{
			return gridColumns.Count;
		}

		protected void Reset()
		{
			gridColumns = new ArrayList();
		}
	}
}
