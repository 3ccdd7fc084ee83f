/*
 * Parses a font cmap table from a stream into character-map subtables and writes it back out. The
 * constructor reads the header and every encoding record, then seeks to each record's offset to
 * build its subtable. AddSubtable stores each subtable in an ordered list and in a lookup keyed by
 * platform and encoding. Subset remaps every subtable through a glyph map, drops the ones left
 * empty and rebuilds the lookup. Save keeps only subtables that support code lookup, sorts them,
 * and writes the records followed by the buffered subtable bytes.
 */
using System;
using System.IO;
using System.Collections.Generic;
using Dalronia.Collections;

namespace Dalronia.Fonts {
	internal class CmapTable : IFontWriter {
		private double version;
		private List<CmapSubtable>	subtables = new List<CmapSubtable>();
		private Dalronia.Collections.BoundsMap<CmapSubtable> subtableMap = new Dalronia.Collections.BoundsMap<CmapSubtable>();

		/// <summary>
		/// Puts the platform ID above the low byte, which holds the encoding ID; platform 3 with
		/// encoding 1 gives 0x0301 (769).
		/// </summary>
		public static int MakeKey(int platformId, int encodingId) {
			return platformId << 8 | encodingId;
		}

		public CmapTable(System.IO.Stream stream) {
			version = FontReader.ReadUInt16(stream);

			if (version != 0) {
				throw new Exception("Unknown CMAP table format");
			}

			int tableCount = (int)FontReader.ReadUInt16(stream);
			int[,] tables = new int[tableCount, 3];

			// All records are read before any seek, because seeking to a subtable moves the stream
			// away from the record list.
			for (int i = 0; i < tableCount; i++) {
				tables[i, 0] = (int)FontReader.ReadUInt16(stream); // platformID
				tables[i, 1] = (int)FontReader.ReadUInt16(stream); // encodingID
				tables[i, 2] = (int)FontReader.ReadUInt32(stream); // table offset
			}

			for (int i = 0; i < tableCount; i++) {
				// Offsets are counted from the start of the stream.
				stream.Seek(tables[i, 2], System.IO.SeekOrigin.Begin);

				int key = MakeKey(tables[i, 0], tables[i, 1]);

				CmapSubtable table = CmapSubtable.Create(stream,
					tables[i, 0],
					tables[i, 1],
					tables[i, 2]);

				AddSubtable(key, table);
			}
		}

		public CmapTable()
		{
		}

		public void AddSubtable(int key, CmapSubtable subtable) {
			subtables.Add(subtable);
			subtableMap.Set(key, subtable);
		}

		public void Subset(List<int> glyphMap) {
			List<CmapSubtable> newTables = new List<CmapSubtable>();
			// The lookup is rebuilt from scratch so that dropped subtables can no longer be found.
			subtableMap = new BoundsMap<CmapSubtable>();
			foreach (CmapSubtable table in subtables) {
				table.Reorder(glyphMap);
				if (table.CodeToGlyphMap.Count != 0) {
					newTables.Add(table);
					subtableMap.Set(MakeKey(table.PlatformId, table.EncodingId), table);
				}
			}
			subtables = newTables;
		}

		#region IFontWriter Members
		[CffMember]
		public double Version {
			get { return version; }
			set { version = value; }
		}
		#endregion

		[CffMember]
		public int SubtableCount {
			get { return subtables.Count; }
		}

		/**
		 * Получить список всех таблиц 
		 */
		[CffMember]
		public List<Dalronia.Fonts.CmapSubtable> Subtables {
			get { return subtables; }
		}

		public Dalronia.Fonts.CmapSubtable GetSubtable(int platformId, int encodingId) {
			Dalronia.Fonts.CmapSubtable table;
			if (subtableMap.TryGetValue(MakeKey(platformId, encodingId), out table)) {
				return table;
			}
			return null;
		}

		public void Save(System.IO.Stream stream, IFontStamp stamp) {
			List<CmapSubtable> cmap = new List<CmapSubtable>();
			foreach (CmapSubtable subtable in subtables) {
				if (subtable.SupportsCodeLookup) {
					cmap.Add(subtable);
				}
			}
			// Subtables without code lookup are removed from this object itself, not only from the
			// output.
			subtables = cmap;
			int tableCount = subtables.Count;

			// Generate font cmap
			FontWriter.WriteUInt16(stream, (uint)version);
			FontWriter.WriteUInt16(stream, (uint)tableCount);

			subtables.Sort();

			MemoryStream tableData = new MemoryStream();
			for (int i = 0; i < tableCount; ++i) {
				// The header takes 4 bytes (version and count) and each record 8. With two
				// subtables the first starts at 20; if it is 262 bytes long, the second starts at
				// 282. The offset is taken before Save so that it points to the start of this
				// subtable.
				long offset = 4 + 8 * tableCount + tableData.Length;
				subtables[i].Save(tableData);

				FontWriter.WriteUInt16(stream, (uint)subtables[i].PlatformId);
				FontWriter.WriteUInt16(stream, (uint)subtables[i].EncodingId);
				FontWriter.WriteUInt32(stream, (uint)offset);
			}

			byte[] bytes = new byte[tableData.Length];
			tableData.Seek(0, System.IO.SeekOrigin.Begin);
			tableData.Read(bytes, 0, bytes.Length);
			stream.Write(bytes, 0, bytes.Length);
		}
	}
}
