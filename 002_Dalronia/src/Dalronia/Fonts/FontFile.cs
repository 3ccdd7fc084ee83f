/*
 * Reads an sfnt font stream's table directory, loads each declared table only when first asked
 * for, and can cut the font down to chosen glyphs and write it out again. The constructor stores
 * directory records in tables and gives each known tag a null slot in tableDictionary, meaning
 * declared but not loaded. GetTable goes through ReadTable, which cuts the table out of the stream
 * and first loads any table whose counts it needs. Subset loads every table while the old glyph
 * numbering still holds, then renumbers them. Save either copies the source bytes or rebuilds the
 * directory, data, checksums and head adjustment.
 */
using IFontInfo = Dalronia.Fonts.IFontStamp;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.IO;
using Dalronia.IO;
using Dalronia.Collections;
using System.Drawing;

namespace Dalronia.Fonts
{
	/// <summary>
	/// Класс, представляющий из себя поток открытого типа.
	/// </summary>
	internal class SfntFile
	{
		/// <summary>
		/// Set by the parameterless constructor, Subset and the table add/remove methods; while
		/// false, Save copies the source stream byte for byte instead of rebuilding it.
		/// </summary>
		bool isChanged = false;
		private CompositeEncoding compositeEncoding;
		/// <summary>
		/// Cached glyf table, filled on first use by GetGlyph or Save and reused by both.
		/// </summary>
		private GlyphLocationTable glyphTable;
		private string copyright;
		private string version;
		private int ascender;
		private int descender;
		private int lineGap;
		private double italicAngle;
		private int underlinePosition;
		private int underlineThickness;
		/// <summary>
		/// Glyph offsets taken from loca; needed before glyf can be parsed, and replaced by Save
		/// with the offsets of the newly written glyf data.
		/// </summary>
		private List<int> glyphOffsets;
		private ScriptMetrics metrics;
		private FontEmbeddingPermissions permissions;
		private CodeMap kerning;
		private Stream stream;
		private int numTables;
		#region Table type selector
		/// <summary>
		/// Maps four-character tags, trailing spaces included, to table types; tags missing here
		/// are skipped when the directory is read, so they are neither loaded nor written back.
		/// </summary>
		static private Dictionary<string, GlyphOperator> typeSelector = new Dictionary<string, GlyphOperator>();
		static SfntFile()
		{
			typeSelector["acnt"] = GlyphOperator.acnt;
			typeSelector["avar"] = GlyphOperator.avar;
			typeSelector["BASE"] = GlyphOperator.BASE;
			typeSelector["bdat"] = GlyphOperator.bdat;
			typeSelector["bhed"] = GlyphOperator.bhed;
			typeSelector["bloc"] = GlyphOperator.bloc;
			typeSelector["bsln"] = GlyphOperator.bsln;
			typeSelector["CFF "] = GlyphOperator.NameTable2;
			typeSelector["cmap"] = GlyphOperator.cmap;
			typeSelector["cvar"] = GlyphOperator.cvar;
			typeSelector["cvt "] = GlyphOperator.cvt;
			typeSelector["DSIG"] = GlyphOperator.DSIG;
			typeSelector["EBDT"] = GlyphOperator.EBDT;
			typeSelector["EBLC"] = GlyphOperator.EBLC;
			typeSelector["EBSC"] = GlyphOperator.EBSC;
			typeSelector["fdsc"] = GlyphOperator.fdsc;
			typeSelector["feat"] = GlyphOperator.feat;
			typeSelector["fmtx"] = GlyphOperator.fmtx;
			typeSelector["fpgm"] = GlyphOperator.fpgm;
			typeSelector["fvar"] = GlyphOperator.fvar;
			typeSelector["gasp"] = GlyphOperator.gasp;
			typeSelector["GDEF"] = GlyphOperator.GDEF;
			typeSelector["glyf"] = GlyphOperator.glyf;
			typeSelector["GPOS"] = GlyphOperator.GPOS;
			typeSelector["GSUB"] = GlyphOperator.GSUB;
			typeSelector["gvar"] = GlyphOperator.gvar;
			typeSelector["hdmx"] = GlyphOperator.hdmx;
			typeSelector["head"] = GlyphOperator.head;
			typeSelector["hhea"] = GlyphOperator.hhea;
			typeSelector["hmtx"] = GlyphOperator.hmtx;
			typeSelector["hsty"] = GlyphOperator.hsty;
			typeSelector["JSTF"] = GlyphOperator.JSTF;
			typeSelector["just"] = GlyphOperator.just;
			typeSelector["kern"] = GlyphOperator.kern;
			typeSelector["lcar"] = GlyphOperator.lcar;
			typeSelector["loca"] = GlyphOperator.loca;
			typeSelector["LTSH"] = GlyphOperator.LTSH;
			typeSelector["maxp"] = GlyphOperator.maxp;
			typeSelector["MMFX"] = GlyphOperator.MMFX;
			typeSelector["MMSD"] = GlyphOperator.MMSD;
			typeSelector["mort"] = GlyphOperator.mort;
			typeSelector["name"] = GlyphOperator.name;
			typeSelector["opbd"] = GlyphOperator.opbd;
			typeSelector["OS/2"] = GlyphOperator.OS_2;
			typeSelector["PCLT"] = GlyphOperator.PCLT;
			typeSelector["post"] = GlyphOperator.post;
			typeSelector["prep"] = GlyphOperator.prep;
			typeSelector["prop"] = GlyphOperator.prop;
			typeSelector["trak"] = GlyphOperator.trak;
			typeSelector["VDMX"] = GlyphOperator.VDMX;
			typeSelector["vhea"] = GlyphOperator.vhea;
			typeSelector["vmtx"] = GlyphOperator.vmtx;
		}
		/// <summary>
		/// On an unknown tag TryGetValue leaves the default GlyphOperator value, so callers get
		/// that value rather than an error.
		/// </summary>
		static private GlyphOperator StringToType(string str)
		{
			GlyphOperator result;
			typeSelector.TryGetValue(str, out result);
			return result;
		}
		#endregion
		private byte[] sfntVersion = new byte[4];
		/// <summary>
		/// Per-glyph caches keyed by glyph index; Subset replaces them all because the indexes
		/// change meaning.
		/// </summary>
		private Dictionary<int, GlyphData> drawData = new Dictionary<int, GlyphData>();
		/// <summary>
		/// The -1 in this and the other count fields means "not yet known"; ReadTable loads the
		/// source table when it meets -1.
		/// </summary>
		private int numGlyphs = -1;
		private int unitsPerEm = 1000;
		private DateTime created = DateTime.Now;
		private double stretch = 100;
		private int weightClass = 400;
		private Rectangle bounds = new Rectangle(0, 0, 0, 0);
		private int indexToLocFormat = -1;
		private int numberOfHMetrics = -1;
		private int numberOfVMetrics = -1;
		private string fullName = "";
		private string familyName = "";
		private string postScriptName = "";
		/// <summary>
		/// Directory records by type, with the checksum, offset and length read from the font or
		/// filled in by Save.
		/// </summary>
		private Dictionary<GlyphOperator, TableRecord> tables = new Dictionary<GlyphOperator, TableRecord>();
		/// <summary>
		/// Every declared table has a key here; a null value means the table has not been parsed
		/// yet.
		/// </summary>
		private Dictionary<GlyphOperator, IFontWriter> tableDictionary = new Dictionary<GlyphOperator, IFontWriter>();
		private Cache<Rectangle> boundsCache = new Cache<Rectangle>();
		private Cache<int> advanceWidthCache = new Cache<int>();
		public SfntFile(Stream stream)
		{
			this.stream = stream;
			// The 12-byte header is a 4-byte version, a 16-bit table count, and 6 bytes of search
			// fields that the Seek skips over.
			this.stream.Read(sfntVersion, 0, 4);
			numTables = (int)BigEndianReader.ReadUInt16(this.stream);
			this.stream.Seek(6, SeekOrigin.Current);
			byte[] record = new byte[16];
			for (int i = 0; i < numTables; ++i)
			{
				// Each 16-byte record is a 4-byte ASCII tag followed by big-endian checksum,
				// offset and length at bytes 4, 8 and 12.
				this.stream.Read(record, 0, 16);
				string tag = System.Text.Encoding.ASCII.GetString(record, 0, 4);
				if (!typeSelector.ContainsKey(tag))
				{
					continue;
				}
				GlyphOperator type = StringToType(tag);
				tables[type] = new TableRecord(BigEndianReader.ReadUInt32(record, 4), BigEndianReader.ReadUInt32(record, 8), BigEndianReader.ReadUInt32(record, 12), type);
				tableDictionary[type] = null;
			}
			// These reads parse only the tables needed for the cached font-wide values; the rest
			// stay unloaded until asked for.
			MaxpTable maxp = (MaxpTable)GetTable(GlyphOperator.maxp);
			if (maxp != null)
			{
				numGlyphs = maxp.GlyphCount;
			}
			HeadTable head = (HeadTable)GetTable(GlyphOperator.head);
			if (head != null)
			{
				unitsPerEm = head.UnitsPerEm;
				bounds = head.Bounds;
				created = head.Created;
			}
			PostTable post = (PostTable)GetTable(GlyphOperator.post);
			if (post != null)
			{
				italicAngle = post.ItalicAngle;
				underlinePosition = post.UnderlinePosition;
				underlineThickness = post.UnderlineThickness;
			}
			NameTable2 name = (NameTable2)GetTable(GlyphOperator.name);
			if (name != null)
			{
				fullName = name.FullName2;
				familyName = name.FontFamily;
				postScriptName = name.PostScriptName;
				copyright = name.Copyright;
				version = name.VersionString;
			}
			Os2Table2 os2 = (Os2Table2)GetTable(GlyphOperator.OS_2);
			permissions = new FontEmbeddingPermissions();
			if (os2 != null)
			{
				weightClass = os2.WeightClass;
				stretch = FontStretch.GetStretchValue(os2.WidthClass);
				permissions = os2.EmbeddingType;
				metrics = os2.Metrics;
			}
			Os2Table hhea = (Os2Table)GetTable(GlyphOperator.hhea);
			if (hhea != null)
			{
				ascender = hhea.AverageWidth;
				descender = hhea.Weight;
				lineGap = hhea.WidthClass;
			}
			// Weight classes given on a 1 to 9 scale are moved to the hundreds scale, e.g. 7
			// becomes 700.
			if (weightClass > 0 && weightClass < 10)
			{
				weightClass *= 100;
			}
		}
		/// <summary>
		/// A font built in memory has no source stream, so it is marked changed and Save always
		/// serializes its tables.
		/// </summary>
		public SfntFile()
		{
			isChanged = true;
		}
		/// <summary>
		/// Sums the data as big-endian 32-bit words, letting the sum wrap; the buffer is rounded up
		/// to whole words and starts zeroed, so a 6-byte table gives two words whose last two bytes
		/// count as zero.
		/// </summary>
		private uint CalculateChecksum(Stream data)
		{
			data.Seek(0, SeekOrigin.Begin);
			int length = (int)data.Length;
			if (length == 0)
			{
				return 0;
			}
			uint padding = (uint)(4 * (length / 4.0 + 0.9) - length);
			uint sum = 0;
			uint count = (uint)((length + 3) / 4);
			byte[] buffer = new byte[count * 4];
			for (uint i = 0; i < padding; ++i)
			{
				buffer[count * 4 - i - 1] = 0;
			}
			data.Read(buffer, 0, (int)count * 4);
			uint position = 0;
			while (count-- > 0)
			{
				sum += (uint)buffer[position] << 24 | (uint)buffer[position + 1] << 16 | (uint)buffer[position + 2] << 8 | buffer[position + 3];
				position += 4;
			}
			return sum;
		}
		/// <summary>
		/// Only the glyf table is used here, so a font with no glyf table cannot supply glyphs
		/// through this method.
		/// </summary>
		private Glyph GetGlyph(int glyphIndex)
		{
			if (glyphTable == null)
			{
				glyphTable = (GlyphLocationTable)GetTable(GlyphOperator.glyf);
			}
			return glyphTable.Glyphs[glyphIndex];
		}
		private bool ReadTable(GlyphOperator type, Stream data)
		{
			// Tables that need no counts from other tables are built straight from their bytes;
			// the others load their prerequisite tables first through the recursive
			// ReadTable(type) calls.
			if (!((IList)CffTables.DependentTables).Contains(type))
			{
				tableDictionary[type] = FontTableFactory.CreateTable(type, data);
			}
			else
			{
				switch (type)
				{
					case GlyphOperator.glyf:
						if (glyphOffsets == null)
						{
							// glyf can only be split into glyphs once the loca offsets are known.
							ReadTable(GlyphOperator.loca);
							glyphOffsets = ((LocaTable)tableDictionary[GlyphOperator.loca]).Offsets;
						}
						tableDictionary[type] = (IFontWriter)FontTableFactory.CreateOffsetListTable(type, data, glyphOffsets);
						break;
					case GlyphOperator.hdmx:
						if (numGlyphs == -1)
						{
							ReadTable(GlyphOperator.maxp);
							numGlyphs = ((MaxpTable)tableDictionary[GlyphOperator.maxp]).GlyphCount;
						}
						tableDictionary[type] = (IFontWriter)FontTableFactory.CreateCountedTable(type, data, numGlyphs);
						break;
					case GlyphOperator.hmtx:
						if (numberOfHMetrics == -1)
						{
							ReadTable(GlyphOperator.hhea);
							// The value read from hhea is used as the count of full horizontal
							// metric records; hmtx needs it with the glyph count to know where the
							// short entries begin.
							numberOfHMetrics = ((Os2Table)tableDictionary[GlyphOperator.hhea]).FirstCharIndex;
						}
						if (numGlyphs == -1)
						{
							ReadTable(GlyphOperator.maxp);
							numGlyphs = ((MaxpTable)tableDictionary[GlyphOperator.maxp]).GlyphCount;
						}
						tableDictionary[type] = (IFontWriter)FontTableFactory.CreateSizedTable(type, data, numberOfHMetrics, numGlyphs);
						break;
					// loca needs both the glyph count from maxp and the offset format from head to
					// know its entry count and entry size.
					case GlyphOperator.loca:
						if (numGlyphs == -1)
						{
							ReadTable(GlyphOperator.maxp);
							numGlyphs = ((MaxpTable)tableDictionary[GlyphOperator.maxp]).GlyphCount;
						}
						if (indexToLocFormat == -1)
						{
							ReadTable(GlyphOperator.head);
							indexToLocFormat = ((HeadTable)tableDictionary[GlyphOperator.head]).IndexToLocFormat;
						}
						tableDictionary[type] = (IFontWriter)FontTableFactory.CreateBitmapTable(type, data, numGlyphs, indexToLocFormat);
						break;
					case GlyphOperator.vmtx:
						if (numberOfVMetrics == -1)
						{
							// vmtx cannot be sized without vhea, so a missing vhea makes the read
							// fail with an exception instead of a null table.
							if (!ReadTable(GlyphOperator.vhea))
							{
								throw new Exception("VMTX Table is present, but VHEA table is absent");
							}
							numberOfVMetrics = ((Os2TableView)tableDictionary[GlyphOperator.vhea]).FirstCharIndex;
						}
						if (numGlyphs == -1)
						{
							ReadTable(GlyphOperator.maxp);
							numGlyphs = ((MaxpTable)tableDictionary[GlyphOperator.maxp]).GlyphCount;
						}
						tableDictionary[type] = (IFontWriter)FontTableFactory.CreateSizedTable(type, data, numberOfVMetrics, numGlyphs);
						break;
				}
			}
			// True only when a table object now sits in the slot.
			return tableDictionary[type] != null;
		}
		/// <summary>
		/// Returns false for undeclared types and true at once for tables already parsed; otherwise
		/// it parses from the source stream, so it needs an open stream.
		/// </summary>
		private bool ReadTable(GlyphOperator type)
		{
			if (!tableDictionary.ContainsKey(type))
			{
				return false;
			}
			if (tableDictionary[type] != null)
			{
				return true;
			}
			TableRecord record = tables[type];
			long streamLength = stream.Length;
			if (record.Offset > streamLength)
			{
				throw new Exception("Table " + GetTagString(type) + " starts beyond the end of the font data");
			}
			// A table that runs past the end of the stream is cut short: offset 1000 and length
			// 500 in a 1200-byte stream give a 200-byte slice.
			long tableLength = Math.Min((long)record.Length, streamLength - record.Offset);
			SubStream segment = SubStream.Create(stream, (int)record.Offset, (int)tableLength);
			return ReadTable(type, segment);
		}
		/// <summary>
		/// Reverse lookup over the tag map; table types with no tag give "UNKNOWN".
		/// </summary>
		internal static string GetTagString(GlyphOperator t)
		{
			foreach (KeyValuePair<string, GlyphOperator> pair in typeSelector)
			{
				if (pair.Value == t)
				{
					return pair.Key;
				}
			}
			return "UNKNOWN";
		}
		/// <summary>
		/// Adds, depth first, every glyph that a composite glyph uses, directly or through nested
		/// composites; indexes outside 0..numGlyphs-1 are ignored. Glyph 5 made of 7 and 9, with 9
		/// made of 7, adds 7 and then 9. The duplicate check also keeps a cycle of components from
		/// recursing forever.
		/// </summary>
		private void CollectComponentGlyphs(int glyphIndex, GlyphLocationTable glyf, List<int> glyphIndexes)
		{
			if (glyphIndex < 0 || glyphIndex >= numGlyphs)
			{
				return;
			}
			CompositeGlyph compound = glyf.Glyphs[glyphIndex] as CompositeGlyph;
			if (compound == null)
			{
				return;
			}
			foreach (CompositeGlyph.Component c in compound.Components)
			{
				if (c.GlyphIndex < 0 || c.GlyphIndex >= numGlyphs)
				{
					continue;
				}
				if (!glyphIndexes.Contains(c.GlyphIndex))
				{
					glyphIndexes.Add(c.GlyphIndex);
					CollectComponentGlyphs(c.GlyphIndex, glyf, glyphIndexes);
				}
			}
		}
		/// <summary>
		/// Отметьте таблицу на удаление. Будет удалена при сохранении.
		/// </summary>
		/// <param name="type">Тип удаляемой таблицы</param>
		/// <returns>True - если таблица была найдена и будет удалена</returns>
		internal bool RemoveTable(GlyphOperator type)
		{
			// Removing the directory record as well keeps Save from writing a record for a table
			// that no longer exists.
			bool res = tableDictionary.Remove(type);
			if (res)
			{
				isChanged = true;
				tables.Remove(type);
			}
			return res;
		}

		/// <summary>
		/// Добавляет потоком или создаёт таблицу.
		/// </summary>
		/// <param name="type">Тип таблицы</param>
		/// <param name="data">Данные таблицы, или нулл, если таблица создаётся, а не схватывается из потока</param>
		/// <returns></returns>
		internal bool AddTable(GlyphOperator type, Stream data)
		{
			if (tableDictionary.ContainsKey(type) == true)
			{
				return false;
			}
			isChanged = true;
			// The record starts with zero checksum, offset and length; Save fills them in when it
			// writes the table.
			ReadTable(type, data);
			tables[type] = new TableRecord(type);
			return true;
		}
		internal bool AddTable(GlyphOperator type, IFontWriter table)
		{
			if (tableDictionary.ContainsKey(type) == true)
			{
				return false;
			}
			isChanged = true;
			tableDictionary[type] = table;
			tables[type] = new TableRecord(type);
			return true;
		}
		/// <summary>
		/// After this, unloaded tables can no longer be read, and Save of an unchanged font can no
		/// longer copy the source.
		/// </summary>
		internal void Close()
		{
			stream.Close();
		}
		/// <summary>
		/// Метод завершения создания
		/// </summary>
		/// <param name="glyphIndexes">Индексы глифов которые нужны</param>
		/// <param name="fontname">Имя нового шрифта</param>
		internal void Subset(List<int> glyphIndexes, string fontname, IFontInfo encoding)
		{
			if (fontname == null)
			{
				fontname = Font.CreateSubsetPrefix(encoding);
			}
			isChanged = true;
			// Only a glyf-based font gets its composite components added; other fonts use the
			// given glyph list unchanged.
			GlyphLocationTable glyphFonts = GetTable(GlyphOperator.glyf) as GlyphLocationTable;
			int[] toBeAddedGlyphIndexes;
			int i;
			if (glyphFonts != null)
			{
				// A copy is walked because CollectComponentGlyphs appends to glyphIndexes; glyphs
				// it appends are handled by its own recursion.
				toBeAddedGlyphIndexes = glyphIndexes.ToArray();
				for (i = 0; i < toBeAddedGlyphIndexes.Length; ++i)
				{
					CollectComponentGlyphs(toBeAddedGlyphIndexes[i], glyphFonts, glyphIndexes);
				}
			}
			// glyphPosition maps new index to old index, and oldPosition maps old index to new
			// index or -1 for dropped glyphs. For indexes [0,3,5] in a 6-glyph font these are
			// [0,3,5] and [0,-1,-1,1,-1,2]. Each index must be below the old glyph count or the
			// assignment throws.
			List<int> glyphPosition = new List<int>();
			List<int> oldPosition = new List<int>();
			for (i = 0; i < numGlyphs; ++i)
			{
				oldPosition.Add(-1);
			}
			for (i = 0; i < glyphIndexes.Count; ++i)
			{
				glyphPosition.Add(glyphIndexes[i]);
				oldPosition[glyphIndexes[i]] = i;
			}
			GlyphOperator[] keys = new GlyphOperator[tableDictionary.Count];
			int j = 0;
			foreach (GlyphOperator t in tableDictionary.Keys)
			{
				keys[j++] = t;
			}
			// Every table is parsed now, while numGlyphs, the metric counts and loca offsets still
			// describe the source font, because the steps below change them.
			foreach (GlyphOperator t in keys)
			{
				ReadTable(t);
			}
			// Cached values built under the old numbering are dropped so that they are rebuilt for
			// the new glyphs.
			kerning = null;
			compositeEncoding = null;
			advanceWidthCache = new Cache<int>();
			boundsCache = new Cache<Rectangle>();
			drawData = new Dictionary<int, GlyphData>();
			numGlyphs = glyphIndexes.Count;
			// The prefix goes at the front of both cached names and of the name table entries.
			fullName = fontname + fullName;
			postScriptName = fontname + postScriptName;
			NameTable2 name = GetTable(GlyphOperator.name) as NameTable2;
			if (name != null)
			{
				name.PrefixNames(fontname);
			}
			MaxpTable maxp = GetTable(GlyphOperator.maxp) as MaxpTable;
			if (maxp != null)
			{
				maxp.SetGlyphCount(numGlyphs);
			}
			LinearThresholdTable LTSH = GetTable(GlyphOperator.LTSH) as LinearThresholdTable;
			if (LTSH != null)
			{
				LTSH.Reorder(glyphPosition);
			}
			HdmxTable hdmx = GetTable(GlyphOperator.hdmx) as HdmxTable;
			if (hdmx != null)
			{
				hdmx.RemapGlyphs(glyphPosition);
			}
			PostTable post = GetTable(GlyphOperator.post) as PostTable;
			if (post != null)
			{
				post.RetainGlyphs(glyphPosition);
			}
			EncodingTable cff = GetTable(GlyphOperator.NameTable2) as EncodingTable;
			if (cff != null)
			{
				cff.RetainGlyphs(glyphPosition, encoding);
			}
			HorizontalMetricsTable hmtx = GetTable(GlyphOperator.hmtx) as HorizontalMetricsTable;
			if (hmtx != null)
			{
				// The remap returns the new count of full metric records, which is then written
				// into hhea and, for vertical metrics, vhea.
				numberOfHMetrics = hmtx.RemapGlyphs(glyphPosition);
			}
			DeviceMetricsTable vmtx = GetTable(GlyphOperator.vmtx) as DeviceMetricsTable;
			if (vmtx != null)
			{
				numberOfVMetrics = vmtx.RemapGlyphs(glyphPosition);
			}
			Os2Table hhea = GetTable(GlyphOperator.hhea) as Os2Table;
			if (hhea != null)
			{
				hhea.SetFirstCharIndex(numberOfHMetrics);
			}
			Os2TableView vhea = GetTable(GlyphOperator.vhea) as Os2TableView;
			if (vhea != null)
			{
				vhea.SetFirstCharIndex(numberOfVMetrics);
			}
			KernTable kern = GetTable(GlyphOperator.kern) as KernTable;
			// kern and cmap receive the old-to-new map so that pairs and mappings pointing at
			// dropped glyphs can be recognised by their -1.
			if (kern != null)
			{
				kern.RemapGlyphs(oldPosition);
			}
			CmapTable cmap = GetTable(GlyphOperator.cmap) as CmapTable;
			if (cmap != null)
			{
				cmap.Prune(oldPosition);
			}
			if (glyphFonts != null)
			{
				glyphFonts.Subset(glyphPosition, oldPosition);
			}
			// The font box is recomputed from the new glyphs through GetBounds, which works on the
			// cleared cache and the already renumbered glyph data.
			int minUnicode = int.MaxValue;
			int maxUnicode = int.MinValue;
			int minV = int.MaxValue;
			int maxV = int.MinValue;
			{
				for (i = 0; i < numGlyphs; ++i)
				{
					Rectangle box = GetBounds(i);
					minUnicode = Math.Min(minUnicode, box.Left);
					maxUnicode = Math.Max(maxUnicode, box.Right);
					minV = Math.Min(minV, box.Top);
					maxV = Math.Max(maxV, box.Bottom);
				}
			}
			HeadTable head = GetTable(GlyphOperator.head) as HeadTable;
			if (head != null)
			{
				head.XMin = minUnicode;
				head.XMax = maxUnicode;
				head.YMin = minV;
				head.YMax = maxV;
			}
			bounds = new Rectangle(minUnicode, minV, maxUnicode - minUnicode, maxV - minV);
			// The bitmap tables are dropped rather than renumbered.
			RemoveTable(GlyphOperator.EBDT);
			RemoveTable(GlyphOperator.EBLC);
			RemoveTable(GlyphOperator.EBSC);
		}
		internal void Subset(List<int> glyphIndexes, IFontInfo encoding)
		{
			Subset(glyphIndexes, null, encoding);
		}
		internal void Save(Stream stream, IFontInfo encoding)
		{
			// An unchanged font is written as an exact copy of its source stream.
			if (isChanged == false)
			{
				byte[] writeBuffer;
				writeBuffer = new byte[this.stream.Length];
				this.stream.Seek(0, SeekOrigin.Begin);
				this.stream.Read(writeBuffer, 0, writeBuffer.Length);
				stream.Write(writeBuffer, 0, writeBuffer.Length);
				return;
			}
			// The sfnt version tag depends on whether the font holds a "CFF " table.
			if (tableDictionary.ContainsKey(GlyphOperator.NameTable2))
			{
				stream.Write(CffTables.CffTag, 0, 4);
			}
			else
			{
				stream.Write(CffTables.SfntTag, 0, 4);
			}
			numTables = tableDictionary.Count;
			// The search fields come from the largest power of two not above the table count; for
			// 11 tables logNumTables is 3, searchRange 128, entrySelector 3 and rangeShift 176 -
			// 128 = 48.
			int logNumTables = (int)(Math.Log(numTables) / Math.Log(2));//floor value
			int searchRange = (int)(Math.Pow(2, logNumTables) * 16);
			int entrySelector = logNumTables;
			int rangeShift = numTables * 16 - searchRange;
			BigEndianWriter.WriteUInt16(stream, (uint)numTables);
			BigEndianWriter.WriteUInt16(stream, (uint)searchRange);
			BigEndianWriter.WriteUInt16(stream, (uint)entrySelector);
			BigEndianWriter.WriteUInt16(stream, (uint)rangeShift);

			TableRecord[] tableList = new TableRecord[tables.Count];
			int iterator = 0;
			foreach (TableRecord t in tables.Values)
			{
				tableList[iterator] = t;
				iterator++;
			}
			// Records are sorted by tag string through TableRecord.CompareTo, so tables are
			// written in tag order.
			Array.Sort(tableList);
			{
				// Table data goes into this memory stream while directory records go straight to
				// the output, so the data can follow the finished directory.
				MemoryStream sink = new MemoryStream();
				{
					byte[] paddingBuffer = new byte[] { 0, 0, 0, 0 };
					HeadTable HEAD = GetTable(GlyphOperator.head) as HeadTable;
					if (glyphTable == null)
					{
						glyphTable = GetTable(GlyphOperator.glyf) as GlyphLocationTable;
					}
					MemoryStream glyphSource = new MemoryStream();
					if (glyphTable != null)
					{
						// glyf is written first, before the loop, because loca and head need its
						// new offsets and offset format even though they may sort ahead of glyf.
						glyphTable.Save(glyphSource, encoding);
					}
					// The adjustment is zeroed before head is written, so the head checksum below
					// is taken with that field at zero.
					HEAD.CheckSumAdjustment = 0;
					LocaTable loca = GetTable(GlyphOperator.loca) as LocaTable;
					if (loca != null)
					{
						HEAD.IndexToLocFormat = loca.IndexFormat = glyphTable.UsesLongOffsets;
						glyphOffsets = loca.Offsets = glyphTable.GlyphOffsets;
					}
					HorizontalMetricsTable hmtx = GetTable(GlyphOperator.hmtx) as HorizontalMetricsTable;
					if (hmtx != null)
					{
						(GetTable(GlyphOperator.hhea) as Os2Table).FirstCharIndex = hmtx.NumberOfMetrics;
					}
					long headOffset = -1;
					uint headChecksum = 0;
					// Offsets count from the start of the written font: 12 header bytes plus 16
					// bytes for each directory record.
					uint tablesElapsed = (uint)(12 + numTables * 16);
					for (int i = 0; i < tableList.Length; ++i)
					{
						sink.Seek(0, SeekOrigin.End);
						long tableStart = sink.Position;
						if (tableList[i].Tag == GlyphOperator.head)
						{
							// The checksum adjustment field is 8 bytes into the head table; its
							// position in the data stream is kept so it can be written over after
							// all checksums are known.
							headOffset = tableStart + 8;

						}
						if (tableList[i].Tag != GlyphOperator.glyf)
						{
							GetTable(tableList[i].Tag).Save(sink, encoding);
						}
						else
						{
							glyphSource.WriteTo(sink);
						}
						uint tableLength = (uint)(sink.Position - tableStart);
						tableList[i].Length = tableLength;
						tableList[i].Offset = tablesElapsed;
						// Each checksum covers only the unpadded bytes of its table.
						tableList[i].Checksum = CalculateChecksum(SubStream.Create(sink, (int)tableStart, (int)tableLength));
						if (tableList[i].Tag == GlyphOperator.head)
						{
							headChecksum = tableList[i].Checksum;
						}
						// Each table is padded to a multiple of four bytes: a length of 13 gives
						// (int)(3.25 + 0.9) * 4 = 16, so 3 padding bytes, while a length of 12
						// gives 0.
						int padding = (int)(tableLength / 4.0 + 0.9) * 4 - (int)tableLength;
						sink.Write(paddingBuffer, 0, padding);
						tablesElapsed += (uint)(tableLength / 4.0 + 0.9) * 4;
						stream.Write(System.Text.Encoding.ASCII.GetBytes(GetTagString(tableList[i].Tag)), 0, 4);
						BigEndianWriter.WriteUInt32(stream, tableList[i].Checksum);
						BigEndianWriter.WriteUInt32(stream, tableList[i].Offset);
						BigEndianWriter.WriteUInt32(stream, tableList[i].Length);
					}
					if (headOffset != -1)
					{
						sink.Seek(headOffset, SeekOrigin.Begin);
						// The adjustment is worked out from the head table checksum alone and
						// written into both the data stream and the head table object.
						uint tableSum = 0xB1B0AFBAu - headChecksum;
						BigEndianWriter.WriteUInt32(sink, tableSum);
						HEAD.CheckSumAdjustment = tableSum;
					}
					paddingBuffer = new byte[sink.Length];
					sink.Seek(0, SeekOrigin.Begin);
					sink.Read(paddingBuffer, 0, paddingBuffer.Length);
					stream.Write(paddingBuffer, 0, paddingBuffer.Length);
					// The stored records are updated to the offsets, lengths and checksums just
					// written.
					foreach (TableRecord t in tableList)
					{
						tables[t.Tag] = t;
					}
				}
			}
		}
		/// <summary>
		/// Lists every declared table, loaded or not.
		/// </summary>
		public List<string> GetTableNames()
		{
			List<string> result = new List<string>();
			foreach (GlyphOperator i in tableDictionary.Keys)
			{
				result.Add(GetTagString(i));
			}
			return result;
		}
		internal int Ascender
		{
			get { return ascender; }
		}
		internal string Copyright
		{
			get { return copyright; }
		}
		internal string Version
		{
			get { return version; }
		}
		internal int LineGap
		{
			get { return lineGap; }
		}
		internal int Descender
		{
			get { return descender; }
		}
		internal CompositeEncoding Encoding
		{
			get
			{
				if (compositeEncoding == null)
				{
					// Built once from post, cmap and the glyph count; Subset resets it so it is
					// rebuilt for the new numbering.
					compositeEncoding = new CompositeEncoding(GetTable(GlyphOperator.post) as PostTable, GetTable(GlyphOperator.cmap) as CmapTable, GlyphCount);
				}
				return compositeEncoding;
			}
		}
		internal int[] Baselines
		{
			get
			{
				BaselineTable baselineTable = GetTable(GlyphOperator.bsln) as BaselineTable;
				if (baselineTable != null)
				{
					return baselineTable.BaselineDeltas;
				}
				return null;
			}
		}
		/// <summary>
		/// Возвращает или, при необходимости, загружает таблицу.
		/// </summary>
		/// <param name="type">Тип требуемой таблицы</param>
		/// <returns>Таблица или нулл, если таблица не объявлена</returns>
		internal IFontWriter GetTable(GlyphOperator type)
		{
			if (ReadTable(type))
			{
				return tableDictionary[type];
			}
			else
			{
				return null;
			}
		}
		public IFontWriter GetTable(string type)
		{
			return GetTable(StringToType(type));
		}
		/// <summary>
		/// Advance widths are cached per glyph index; without an hmtx table the lookup fails.
		/// </summary>
		internal int GetAdvanceWidth(int glyphIndex)
		{
			int result;
			if (advanceWidthCache.TryGetValue(glyphIndex, out result))
			{
				return result;
			}
			HorizontalMetricsTable hmtx = (HorizontalMetricsTable)GetTable(GlyphOperator.hmtx);

			result = hmtx.GetAdvanceWidth(glyphIndex);
			advanceWidthCache.Set(glyphIndex, result);

			return result;
		}

		/// <summary>
		/// Возвращает геометрический контур шрифта
		/// </summary>
		/// <param name="glyphIndex">индекс глифа который нужно отрисовать</param>
		/// <returns>Геометрию шрифта</returns>
		internal GlyphData GetGlyphData(int glyphIndex)
		{
			// Each outline is built once, starting from the glyph's bounds and drawn by the glyf
			// glyph, then kept for later calls.
			if (!drawData.ContainsKey(glyphIndex))
			{
				GlyphData result = new GlyphData(GetBounds(glyphIndex));
				GetGlyph(glyphIndex).Draw(result);
				drawData[glyphIndex] = result;
			}
			return drawData[glyphIndex];
		}
		/// <summary>
		/// Возвращает габаритный контейнер для глифа
		/// </summary>
		/// <param name="glyphIndex">Индекс искомого глифа</param>
		/// <returns>Прямоугольник, охватывающий глиф</returns>
		internal Rectangle GetBounds(int glyphIndex)
		{
			Rectangle result;
			if (boundsCache.TryGetValue(glyphIndex, out result))
			{
				return result;
			}
			// glyf-based fonts supply bounds from their glyph data; otherwise the bounds come from
			// the map of the table stored under GlyphOperator.NameTable2.
			GlyphLocationTable glyf = (GlyphLocationTable)GetTable(GlyphOperator.glyf);
			if (glyf != null)
			{
				result = glyf.GetGlyphBounds(glyphIndex);
			}
			else
			{
				result = ((EncodingTable)GetTable(GlyphOperator.NameTable2)).Map.GetGlyphBounds(glyphIndex);
			}
			boundsCache.Set(glyphIndex, result);
			return result;
		}
		internal int UnitsPerEm
		{
			get { return unitsPerEm; }
		}
		internal DateTime Created
		{
			get { return created; }
		}
		internal Rectangle Bounds
		{
			get
			{
				return bounds;
			}
		}
		internal int UnderlinePosition
		{
			get { return underlinePosition; }
		}
		internal int UnderlineThickness
		{
			get { return underlineThickness; }
		}
		internal double ItalicAngle
		{
			get { return italicAngle; }
		}
		/// <summary>
		/// Количество глифов в шрифте
		/// </summary>
		internal int GlyphCount
		{
			get { return numGlyphs; }
		}
		internal int WeightClass
		{
			get { return weightClass; }
		}
		internal double FontRevision
		{
			get { return stretch; }
		}
		internal ScriptMetrics Hinting
		{
			get { return metrics; }
		}
		internal CodeMap GetKerning()
		{
			// The result is cached even when there is no kern table, so the empty map is not
			// rebuilt on later calls.
			if (kerning != null)
			{
				return kerning;
			}
			IFontWriter result = GetTable(GlyphOperator.kern);
			if (result == null)
			{
				return kerning = new CodeMap();
			}
			return kerning = ((KernTable)result).Pairs;
		}
		internal string FullName
		{
			get { return fullName; }
		}
		internal FontEmbeddingPermissions Panose
		{
			get
			{
				return permissions;
			}
		}
		internal string FontSubfamily
		{
			get
			{
				return postScriptName;
			}
		}
		internal string FontFamily
		{
			get { return familyName; }
		}
		internal byte[] Header
		{
			get { return sfntVersion; }
		}
	}
}
