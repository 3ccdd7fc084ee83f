/*
 * Maps a font identifier to a CodeMap that is built from a table of integer rows the first time it
 * is asked for and cached in a static field after that. GetTable picks the field and data array
 * for the id, and two pairs of ids share one table. GetOrCreate fills the map.
 */
namespace Dalronia.Fonts
{
	internal static partial class TableProvider
	{
		private static CodeMap _emptyTable;
		private static CodeMap _primaryTable;
		private static CodeMap _secondaryTable;
		private static CodeMap _tertiaryTable;
		private static CodeMap _quaternaryTable;
		private static CodeMap _quinaryTable;
		private static CodeMap _senaryTable;

		private static int[,] _primaryData;
		private static int[,] _secondaryData;
		private static int[,] _tertiaryData;
		private static int[,] _quaternaryData;
		private static int[,] _quinaryData;
		private static int[,] _senaryData;

		/// <summary>
		/// Works through the ref parameter so the caller's static field keeps the built map, and
		/// later calls return that same instance without reading the data again.
		/// </summary>
		private static CodeMap GetOrCreate(ref CodeMap table, int[,] data)
		{
			if (table == null)
			{
				table = new CodeMap();
				for (int i = 0; i < data.GetLength(0); i++)
				{
					// Uses only the first three columns of each row, and every entry gets 1 as its
					// fourth argument.
					table.Add(data[i, 0], data[i, 1], data[i, 2], 1);
				}
			}
			return table;
		}

		public static CodeMap GetTable(FontNameId fontNameId)
		{
			switch (fontNameId)
			{
				case FontNameId.Primary:
				case FontNameId.PrimaryAlt:
					return GetOrCreate(ref _primaryTable, _primaryData);
				case FontNameId.Secondary:
				case FontNameId.SecondaryAlt:
					return GetOrCreate(ref _secondaryTable, _secondaryData);
				case FontNameId.Tertiary:
					return GetOrCreate(ref _tertiaryTable, _tertiaryData);
				case FontNameId.Quaternary:
					return GetOrCreate(ref _quaternaryTable, _quaternaryData);
				case FontNameId.Quinary:
					return GetOrCreate(ref _quinaryTable, _quinaryData);
				case FontNameId.Senary:
					return GetOrCreate(ref _senaryTable, _senaryData);
				// Any other id gets a single shared empty map, created on first use.
				default:
					if (_emptyTable == null)
					{
						_emptyTable = new CodeMap();
					}
					return _emptyTable;
			}
		}
	}
}
