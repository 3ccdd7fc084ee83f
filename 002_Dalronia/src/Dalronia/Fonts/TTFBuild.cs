/*
 * Reads a TrueType/OpenType font's table directory from a stream, parses individual tables lazily
 * on first request, and exposes font-wide metrics and per-glyph data through cached lookups.
 * Parsing is ordered: tables whose layout depends on counts held in other tables (glyf, loca,
 * hdmx, hmtx, vmtx) first load those tables and cache the counts. Subset renumbers glyphs and
 * pushes the old/new index maps into every table that holds glyph indices. Save then re-serializes
 * the tables in tag order with padding, checksums and a rebuilt directory. TableRecord holds one
 * directory entry and supplies that sort order.
 */
using System;
using System.Drawing;
using System.IO;
using System.Collections.Generic;
using Dalronia.IO;
using Dalronia.Collections;

namespace Dalronia.Fonts {
	/// <summary>
	/// The _dictTable and _dictTableInfo dictionaries are kept in step: every tag has both a record
	/// and a slot, and the slot stays null until the table is parsed.
	/// </summary>
	internal class FontFile {
		/// <summary>
		/// When false, Save copies the input stream byte for byte instead of rebuilding the font.
		/// </summary>
		bool _isChanged;
		/// <summary>
		/// Maps four-character tags, including their trailing spaces and the "OS/2" form, to enum
		/// values; TagOf searches it in reverse.
		/// </summary>
		static Dictionary<string, TableTag> _dictTags;
		CombinedCmapEncoding _encoding;
		GlyphTable _glyf;
		string _copyright;
		string _version;
		int _ascent;
		int _descent;
		int _lineGap;
		double _italicAngle;
		int _underlinePosition;
		int _underlineThickness;
		List<int> _locaOffsets;
		FontMetricsBlock _metrics;
		EmbeddingLicense _embedding;
		KerningTable _kerning;
		Stream _streamInput;
		int _nTablesNumber; //uint16: header of file
		#region .cctor
		static FontFile() {
			_dictTags = new Dictionary<string, TableTag>();
			_dictTags["acnt"] = TableTag.acnt;
			_dictTags["avar"] = TableTag.avar;
			_dictTags["BASE"] = TableTag.BASE;
			_dictTags["bdat"] = TableTag.bdat;
			_dictTags["bhed"] = TableTag.bhed;
			_dictTags["bloc"] = TableTag.bloc;
			_dictTags["bsln"] = TableTag.bsln;
			_dictTags["CFF "] = TableTag.CFF;
			_dictTags["cmap"] = TableTag.cmap;
			_dictTags["cvar"] = TableTag.cvar;
			_dictTags["cvt "] = TableTag.cvt;
			_dictTags["DSIG"] = TableTag.DSIG;
			_dictTags["EBDT"] = TableTag.EBDT;
			_dictTags["EBLC"] = TableTag.EBLC;
			_dictTags["EBSC"] = TableTag.EBSC;
			_dictTags["fdsc"] = TableTag.fdsc;
			_dictTags["feat"] = TableTag.feat;
			_dictTags["fmtx"] = TableTag.fmtx;
			_dictTags["fpgm"] = TableTag.fpgm;
			_dictTags["fvar"] = TableTag.fvar;
			_dictTags["gasp"] = TableTag.gasp;
			_dictTags["GDEF"] = TableTag.GDEF;
			_dictTags["glyf"] = TableTag.glyf;
			_dictTags["GPOS"] = TableTag.GPOS;
			_dictTags["GSUB"] = TableTag.GSUB;
			_dictTags["gvar"] = TableTag.gvar;
			_dictTags["hdmx"] = TableTag.hdmx;
			_dictTags["head"] = TableTag.head;
			_dictTags["hhea"] = TableTag.hhea;
			_dictTags["hmtx"] = TableTag.hmtx;
			_dictTags["hsty"] = TableTag.hsty;
			_dictTags["JSTF"] = TableTag.JSTF;
			_dictTags["just"] = TableTag.just;
			_dictTags["kern"] = TableTag.kern;
			_dictTags["lcar"] = TableTag.lcar;
			_dictTags["loca"] = TableTag.loca;
			_dictTags["LTSH"] = TableTag.LTSH;
			_dictTags["maxp"] = TableTag.maxp;
			_dictTags["MMFX"] = TableTag.MMFX;
			_dictTags["MMSD"] = TableTag.MMSD;
			_dictTags["mort"] = TableTag.mort;
			_dictTags["name"] = TableTag.name;
			_dictTags["opbd"] = TableTag.opbd;
			_dictTags["OS/2"] = TableTag.OS2;
			_dictTags["PCLT"] = TableTag.PCLT;
			_dictTags["post"] = TableTag.post;
			_dictTags["prep"] = TableTag.prep;
			_dictTags["prop"] = TableTag.prop;
			_dictTags["trak"] = TableTag.trak;
			_dictTags["VDMX"] = TableTag.VDMX;
			_dictTags["vhea"] = TableTag.vhea;
			_dictTags["vmtx"] = TableTag.vmtx;
		}
		#endregion
		/// <summary>
		/// The first four bytes of the input, returned unchanged by SfntVersion.
		/// </summary>
		byte[] _bScalerType = new byte[4]; //tag: header of file
		/// <summary>
		/// Glyph outlines cached by glyph index; Subset replaces it because indices change.
		/// </summary>
		Dictionary<int, PathBuilder> _dictLine = new Dictionary<int, PathBuilder>();
		/// <summary>
		/// -1 means the glyph count is not known yet, so dependent table loads fetch maxp first.
		/// </summary>
		int _nMaxpNum = -1;
		int _unitsPerEm = 1000;
		DateTime _created = DateTime.Now;
		double _stretch = 100d;
		int _weight = 400;
		Rectangle _fontBBox = new Rectangle(0, 0, 0, 0);
		int _nLocFormat = -1;
		int _nMetricsNum = -1;
		int _nVMetricsNum = -1;
		string _fullName = "";
		string _fontFamily = "";
		string _subFamily = "";
		Dictionary<TableTag, TableRecord> _dictTableInfo = new Dictionary<TableTag, TableRecord>();
		/// <summary>
		/// A null value means the table is listed in the directory but has not been parsed yet.
		/// </summary>
		Dictionary<TableTag, IFontWriter> _dictTable = new Dictionary<TableTag, IFontWriter>();
		/// <summary>
		/// Per-glyph caches for bounds and advance widths, filled on first request.
		/// </summary>
		BoundsMap<Rectangle> _bounds = new BoundsMap<Rectangle>();
		BoundsMap<int> _widths = new BoundsMap<int>();

		/// <summary>
		/// Reads only the 12-byte header and the directory, then parses just the tables needed for
		/// the summary fields; everything else loads on demand from the same stream, so the stream
		/// must stay open and seekable.
		/// </summary>
		public FontFile(Stream stream) {
			_streamInput = stream;
			stream.Read(_bScalerType, 0, 4);
			_nTablesNumber = (int)BigEndianReader.ReadUInt16(stream);
			// Skips the three 16-bit binary-search fields, which Save recomputes from the table
			// count.
			stream.Seek(/*searchRange*/+2
								+ /*entrySelector*/+2
								+ /*rangeShift*/+2
								, SeekOrigin.Current);
			// Each directory entry is 16 bytes: tag, then checksum, offset and length as
			// big-endian 32-bit values.
			byte[] bEntry = new byte[16];
			int i;
			TableTag tag;
			TableRecord record;
			for (i = 0; i < _nTablesNumber; i++) {
				stream.Read(bEntry, 0, 16);
				// Unrecognized tags map to the enum's default value, so several unknown entries
				// end up sharing one key, and the last one wins.
				tag = GetTag(System.Text.Encoding.ASCII.GetString(bEntry, 0, 4));
				record = new TableRecord(BigEndianReader.ReadUInt32(bEntry, 4)
																, BigEndianReader.ReadUInt32(bEntry, 8)
																, BigEndianReader.ReadUInt32(bEntry, 12)
																, tag);
				_dictTableInfo[tag] = record;
				_dictTable[tag] = null;
			}
			MaximumProfileTable maxp = (MaximumProfileTable)GetTable(TableTag.maxp);
			if (maxp != null) _nMaxpNum = maxp.GlyphCount;
			HeadTable head = (HeadTable)GetTable(TableTag.head);
			if (head != null) {
				_unitsPerEm = head.UnitsPerEm;
				_fontBBox = head.FontBBox;
				_created = head.Created;
			}
			PostTable post = (PostTable)GetTable(TableTag.post);
			if (post != null) {
				_italicAngle = post.ItalicAngle;
				_underlinePosition = post.UnderlinePosition;
				_underlineThickness = post.UnderlineThickness;
			}
			NameTable2 name = (NameTable2)GetTable(TableTag.name);
			if (name != null) {
				_fullName = name.FontName;
				_fontFamily = name.FontFamily;
				_subFamily = name.PostScriptName;
				_copyright = name.Copyright;
				_version = name.VersionText;
			}
			HorizontalMetricsHeader hhea = (HorizontalMetricsHeader)GetTable(TableTag.hhea);
			if (hhea != null) {
				_ascent = hhea.Ascent;
				_descent = hhea.Descent;
				_lineGap = hhea.LineGap;
			}
			OS2Table pOs2 = (OS2Table)GetTable(TableTag.OS2);
			// Set before the OS/2 check so Style is not null when the font has no OS/2 table.
			_embedding = new EmbeddingLicense();
			if (pOs2 != null) {
				_weight = pOs2.WeightClass;
				_stretch = FontStretch.GetStretchValue(pOs2.WidthClass);
				_embedding = pOs2.Embedding;
				_metrics = pOs2.Metrics;
				// Falls back to the OS/2 Windows metrics only when hhea left both ascent and
				// descent at zero; the line gap is taken from CodePageLow as written.
				if (pOs2.Version > 0d) {
					if (_ascent == 0 && _descent == 0) {
						_ascent = pOs2.WinAscent;
						_descent = pOs2.WinDescent;
						_lineGap = pOs2.CodePageLow;
					}
					// One exact full name gets its vertical metrics from CodePageHigh and
					// LastCharIndex, with the descent negated and no line gap.
					if (_fullName == "PoloR Regular") {
						_ascent = pOs2.CodePageHigh;
						_descent = -pOs2.LastCharIndex;
						_lineGap = 0;
					}
				}
			}
			// Scales single-digit weight classes up, e.g. 4 becomes 400; 0 and values of 10 or
			// more are kept.
			if (_weight > 0 && _weight < 10) _weight *= 100;
		}
		public FontFile() {
			_isChanged = true;
		}

		/// <summary>
		/// Sums the stream's content as big-endian 32-bit words, with missing trailing bytes
		/// counted as zero; addition wraps modulo 2^32 under C#'s default unchecked arithmetic.
		/// </summary>
		private uint CalcTableChecksum(Stream stream) {
			stream.Seek(0, SeekOrigin.Begin);
			int nLength = (int)stream.Length;
			if (nLength == 0) return 0;
			uint a;
			uint n = (uint)((((nLength / 4.0) + 0.9) * 4) - nLength);
			uint sum = 0;
			// Example: a 10-byte table gives l = 3, so three words are summed and the last two
			// bytes of the third word are zero.
			uint l = (uint)((nLength + 3) / 4);//round up to long
			byte[] bytes = new byte[l * 4];
			for (a = 0; a < n; a++) {//the padding must be zeros
				bytes[l * 4 - a - 1] = 0;
			}
			stream.Read(bytes, 0, (int)l * 4);
			a = 0;
			while (l-- > 0) {
				sum += (uint)(bytes[a] << 24 | bytes[a + 1] << 16 | bytes[a + 2] << 8 | bytes[a + 3]);
				a += 4;
			}
			return sum;
		}
		/// <summary>
		/// Caches the glyf table on first use; the result is only valid for fonts that have a glyf
		/// table.
		/// </summary>
		private Glyph ReadLine(int _ushGlyphIndex) {
			if (_glyf == null) _glyf = (GlyphTable)GetTable(TableTag.glyf);
			return _glyf.Glyphs[_ushGlyphIndex];
		}
		/// <summary>
		/// Parses a table from the given stream. Tables listed in TableSignatures.DependentTables
		/// first have their prerequisite tables loaded through the directory, and the needed counts
		/// are cached in the -1 sentinel fields. Returns whether the slot now holds a table.
		/// </summary>
		private bool LoadTable(TableTag tag, Stream stream) {
			if (!((System.Collections.IList)TableSignatures.DependentTables).Contains(tag)) _dictTable[tag] = TableLoader.Load(tag, stream);
			else {
				TableTag t = tag;
				switch (t) {
					// glyf can only be split into glyphs once the loca offsets are known, and loca
					// in turn needs maxp and head.
					case (TableTag.glyf):
						if (_locaOffsets == null) {
							LoadTable(TableTag.loca);
							_locaOffsets = ((LocaTable)_dictTable[TableTag.loca]).Offsets;
						}
						_dictTable[tag] = (IFontWriter)TableLoader.LoadGlyphs(tag, stream, _locaOffsets);
						break;
					// loca needs the glyph count from maxp and the short/long offset format from
					// head.
					case (TableTag.loca):
						if (_nMaxpNum == -1) {
							LoadTable(TableTag.maxp);
							_nMaxpNum = ((MaximumProfileTable)_dictTable[TableTag.maxp]).GlyphCount;
						}
						if (_nLocFormat == -1) {
							LoadTable(TableTag.head);
							_nLocFormat = ((HeadTable)_dictTable[TableTag.head]).IndexToLocFormat;
						}
						_dictTable[tag] = (IFontWriter)TableLoader.LoadLoca(tag, stream, _nMaxpNum, _nLocFormat);
						break;
					case (TableTag.hdmx):
						if (_nMaxpNum == -1) {
							LoadTable(TableTag.maxp);
							_nMaxpNum = ((MaximumProfileTable)_dictTable[TableTag.maxp]).GlyphCount;
						}
						_dictTable[tag] = (IFontWriter)TableLoader.LoadDeviceMetrics(tag, stream, _nMaxpNum);
						break;
					// hmtx needs the number of full metric entries from hhea and the total glyph
					// count from maxp, which covers the glyphs that only have side bearings.
					case (TableTag.hmtx):
						if (_nMetricsNum == -1) {
							LoadTable(TableTag.hhea);
							_nMetricsNum = ((HorizontalMetricsHeader)_dictTable[TableTag.hhea]).NumberOfMetrics;
						}
						if (_nMaxpNum == -1) {
							LoadTable(TableTag.maxp);
							_nMaxpNum = ((MaximumProfileTable)_dictTable[TableTag.maxp]).GlyphCount;
						}
						_dictTable[tag] = (IFontWriter)TableLoader.LoadMetrics(tag, stream, _nMetricsNum, _nMaxpNum);
						break;
					case (TableTag.vmtx):
						if (_nVMetricsNum == -1) {
							// Unlike hhea for hmtx, a missing vhea is a hard error here.
							if (!LoadTable(TableTag.vhea)) throw new Exception("VMTX Table is present, but VHEA table is absent");
							_nVMetricsNum = ((VerticalMetricsHeader)_dictTable[TableTag.vhea]).NumberOfMetrics;
						}
						if (_nMaxpNum == -1) {
							LoadTable(TableTag.maxp);
							_nMaxpNum = ((MaximumProfileTable)_dictTable[TableTag.maxp]).GlyphCount;
						}
						_dictTable[tag] = (IFontWriter)TableLoader.LoadMetrics(tag, stream, _nVMetricsNum, _nMaxpNum);
						break;
				}
			}
			return _dictTable[tag] != null;
		}
		/// <summary>
		/// Lazy entry point keyed by tag. It returns false for tags not in the directory and true
		/// at once if the table is already parsed. Otherwise it parses a window of the input stream
		/// limited to the record's offset and length.
		/// </summary>
		private bool LoadTable(TableTag tag) {
			if (!_dictTable.ContainsKey(tag)) return false;
			if (_dictTable[tag] != null) return true;
			TableRecord o = _dictTableInfo[tag];
			// Bounds check done in long arithmetic so offset plus length cannot overflow before
			// the comparison.
			if ((long)o.Offset + o.Length > _streamInput.Length) throw new Exception("Table " + TagOf(tag) + " lies outside the font file");
			SubStream m = SubStream.Create(_streamInput, (int)o.Offset, (int)o.Length);
			return LoadTable(tag, m);
		}
		/// <summary>
		/// On a miss TryGetValue leaves tag at the enum's default value, which is what unknown
		/// names resolve to.
		/// </summary>
		private static TableTag GetTag(string name) {
			TableTag tag;
			_dictTags.TryGetValue(name, out tag);
			return tag;
		}
		/// <summary>
		/// Linear reverse lookup; tags with no string form yield "UNKNOWN".
		/// </summary>
		internal static string TagOf(TableTag tag) {
			foreach (KeyValuePair<string, TableTag> item in _dictTags) {
				if (item.Value == tag) return item.Key;
			}
			return "UNKNOWN";
		}
		/// <summary>
		/// Adds, depth first, every glyph referenced directly or indirectly by composite glyphs,
		/// starting at glyphIndex. The glyphs list doubles as the visited set. Example: if 5 is
		/// made of 3 and 7 and 7 is made of 3, starting at 5 adds 3 and 7 once each. Indices
		/// outside the current glyph count are skipped.
		/// </summary>
		private void CollectComponents(int glyphIndex, GlyphTable glyf, List<int> glyphs) {
			Stack<int> pending = new Stack<int>();
			pending.Push(glyphIndex);
			while (pending.Count > 0) {
				int index = pending.Pop();
				if (index < 0 || index >= _nMaxpNum) continue;
				CompositeGlyph composite = glyf.Glyphs[index] as CompositeGlyph;
				if (composite == null) continue;
				foreach (CompositeGlyph.Component component in composite.Components) {
					if (component.GlyphIndex < 0 || component.GlyphIndex >= _nMaxpNum) continue;
					if (!glyphs.Contains(component.GlyphIndex)) {
						glyphs.Add(component.GlyphIndex);
						pending.Push(component.GlyphIndex);
					}
				}
			}
		}
		/// <summary>
		/// Dropping the record as well keeps the tag out of the directory that Save writes.
		/// </summary>
		internal bool RemoveTable(TableTag tag) {
			bool removed = _dictTable.Remove(tag);
			if (removed) {
				_isChanged = true;
				_dictTableInfo.Remove(tag);
			}
			return removed;
		}
		/// <summary>
		/// The record is created with zero checksum, offset and length; Save fills them in when it
		/// writes the table.
		/// </summary>
		internal bool AddTable(TableTag tag, Stream stream) {
			if (_dictTable.ContainsKey(tag)) return false;
			_isChanged = true;
			LoadTable(tag, stream);
			_dictTableInfo[tag] = new TableRecord(tag);
			return true;
		}
		internal bool AddTable(TableTag tag, IFontWriter table) {
			if (_dictTable.ContainsKey(tag)) return false;
			_isChanged = true;
			_dictTable[tag] = table;
			_dictTableInfo[tag] = new TableRecord(tag);
			return true;
		}
		internal void Close() {
			_streamInput.Close();
		}
		/// <summary>
		/// Reduces the font to the listed glyphs, renumbered by list position. Component glyphs are
		/// appended to the list passed in, so the caller's list is changed. Indices must lie within
		/// the old glyph count.
		/// </summary>
		internal void Subset(List<int> NewGIndexesList, string prefix, IFontStamp Mode) {
			if (prefix == null) prefix = Font.GetSubsetPrefix(Mode);
			_isChanged = true;
			GlyphTable glyff = GetTable(TableTag.glyf) as GlyphTable;
			if (glyff != null) {
				// Iterates over a copy because CollectComponents appends to NewGIndexesList.
				int[] requested = NewGIndexesList.ToArray();
				for (int n = 0; n < requested.Length; n++) {
					CollectComponents(requested[n], glyff, NewGIndexesList);
				}
			}
			List<int> lstNewToOld = new List<int>();
			List<int> lstOldToNew = new List<int>();
			// Glyphs that are not kept stay at -1 in the old-to-new map; a duplicate index maps to
			// its last position.
			for (int i = 0; i < _nMaxpNum; i++) {
				lstOldToNew.Add(-1);
			}
			for (int i = 0; i < NewGIndexesList.Count; i++) {
				lstNewToOld.Add(NewGIndexesList[i]);
				lstOldToNew[NewGIndexesList[i]] = i;
			}
			// Every table is parsed now, while _nMaxpNum still holds the old count that dependent
			// loaders use. Copying the keys first avoids enumerating _dictTable while LoadTable
			// assigns into it.
			TableTag[] tTag = new TableTag[_dictTable.Count];
			int nTag = 0;
			foreach (TableTag item in _dictTable.Keys) {
				tTag[nTag++] = item;
			}
			foreach (var item in tTag) {
				LoadTable(item);
			}
			// Clears caches keyed by old glyph indices so they are rebuilt from the subset tables.
			_kerning = null;
			_encoding = null;
			_widths = new BoundsMap<int>();
			_bounds = new BoundsMap<Rectangle>();
			_dictLine = new Dictionary<int, PathBuilder>();
			_nMaxpNum = NewGIndexesList.Count;
			_fullName = prefix + _fullName;
			_subFamily = prefix + _subFamily;

			NameTable2 name = GetTable(TableTag.name) as NameTable2;
			if (name != null) name.PrefixNames(prefix);
			MaximumProfileTable maxp = GetTable(TableTag.maxp) as MaximumProfileTable;
			if (maxp != null) maxp.SetGlyphCount(_nMaxpNum);
			// Tables rebuilt per new glyph take the new-to-old list; kern and cmap, which
			// translate stored indices, take old-to-new.
			LinearThresholdTable ltsh = GetTable(TableTag.LTSH) as LinearThresholdTable;
			if (ltsh != null) ltsh.Reorder(lstNewToOld);
			DeviceMetricsTable hdmx = GetTable(TableTag.hdmx) as DeviceMetricsTable;
			if (hdmx != null) hdmx.RemapGlyphs(lstNewToOld);
			PostTable post = GetTable(TableTag.post) as PostTable;
			if (post != null) post.SubsetNames(lstNewToOld);
			GlyphTable2 cff = GetTable(TableTag.CFF) as GlyphTable2;
			if (cff != null) cff.Subset(lstNewToOld, Mode);
			HorizontalMetrics hmtx = GetTable(TableTag.hmtx) as HorizontalMetrics;
			// Reorder returns the new count of full metric entries, which is then written into
			// hhea or vhea.
			if (hmtx != null) _nMetricsNum = hmtx.Reorder(lstNewToOld);
			VerticalMetricsTable vmtx = GetTable(TableTag.vmtx) as VerticalMetricsTable;
			if (vmtx != null) _nVMetricsNum = vmtx.Reorder(lstNewToOld);
			HorizontalMetricsHeader hhea = GetTable(TableTag.hhea) as HorizontalMetricsHeader;
			if (hhea != null) hhea.SetNumberOfMetrics(_nMetricsNum);
			VerticalMetricsHeader vhea = GetTable(TableTag.vhea) as VerticalMetricsHeader;
			if (vhea != null) vhea.SetNumberOfMetrics(_nVMetricsNum);
			KerningTable2 kern = GetTable(TableTag.kern) as KerningTable2;
			if (kern != null) kern.Reorder(lstOldToNew);
			CmapTable cmap = GetTable(TableTag.cmap) as CmapTable;
			if (cmap != null) cmap.Subset(lstOldToNew);
			if (glyff != null) glyff.Subset(lstNewToOld, lstOldToNew);

			int minLeft = int.MaxValue;
			int maxRight = int.MinValue;
			int minTop = int.MaxValue;
			int maxBottom = int.MinValue;
			Rectangle r;
			// GetBounds now reads the subset glyph table because the bounds cache was reset above,
			// so the union covers only the kept glyphs.
			for (int gIndex = 0; gIndex < _nMaxpNum; gIndex++) {
				r = GetBounds(gIndex);
				minLeft = Math.Min(minLeft, r.Left);
				maxRight = Math.Max(maxRight, r.Right);
				minTop = Math.Min(minTop, r.Top);
				maxBottom = Math.Max(maxBottom, r.Bottom);
			}
			HeadTable head = GetTable(TableTag.head) as HeadTable;
			if (head != null) {
				head.XMin = minLeft;
				head.XMax = maxRight;
				head.YMin = minTop;
				head.YMax = maxBottom;
			}
			_fontBBox = new Rectangle(minLeft, minTop, maxRight - minLeft, maxBottom - minTop);
			// Tables that are not remapped here are dropped, since they would still refer to the
			// old glyph numbering.
			RemoveTable(TableTag.EBDT);
			RemoveTable(TableTag.EBLC);
			RemoveTable(TableTag.EBSC);
			RemoveTable(TableTag.GSUB);
			RemoveTable(TableTag.GPOS);
			RemoveTable(TableTag.DSIG);
			RemoveTable(TableTag.Unknown);
		}
		internal void Subset(List<int> NewGIndexesList, IFontStamp Mode) {
			Subset(NewGIndexesList, null, Mode);
		}

		/// <summary>
		/// Unchanged fonts are copied verbatim. Otherwise it writes the header, a directory sorted
		/// by tag, then each table padded to four bytes. The head table must be present because it
		/// is dereferenced unconditionally.
		/// </summary>
		internal void Save(Stream stream, IFontStamp Mode) {
			byte[] _buffer;
			if (!_isChanged) {
				_buffer = new byte[_streamInput.Length];
				_streamInput.Seek(0, SeekOrigin.Begin);
				_streamInput.Read(_buffer, 0, _buffer.Length);
				stream.Write(_buffer, 0, _buffer.Length);
				return;
			}
			// The version tag is chosen by whether a CFF table exists.
			if (_dictTable.ContainsKey(TableTag.CFF)) stream.Write(TableSignatures.OpenTypeVersion, 0, 4);
			else stream.Write(TableSignatures.TrueTypeVersion, 0, 4);
			_nTablesNumber = _dictTable.Count;
			int iMaxExp;

			// Despite its name this holds floor(log2(count)), written as entrySelector. Example:
			// 10 tables give 3, a searchRange of 16*8 = 128, and a rangeShift of 160-128 = 32.
			int searchRange = (int)(Math.Log(_nTablesNumber) / Math.Log(2));

			iMaxExp = (int)(16 * Math.Pow(2, searchRange));
			int num = _nTablesNumber * 16 - iMaxExp;
			BigEndianWriter.WriteUInt16(stream, (uint)_nTablesNumber);
			BigEndianWriter.WriteUInt16(stream, (uint)iMaxExp); //searchRange
			BigEndianWriter.WriteUInt16(stream, (uint)searchRange); //entrySelector
			BigEndianWriter.WriteUInt16(stream, (uint)num);//rangeShift
			//write entries
			TableRecord[] lstTableInfo = new TableRecord[_dictTableInfo.Count];
			int n = 0;
			foreach (TableRecord up in _dictTableInfo.Values) {
				lstTableInfo[n] = up;
				n++;
			}
			// Sorted through TableRecord.CompareTo, i.e. ordinal tag order, so uppercase tags such
			// as "OS/2" come before lowercase ones.
			Array.Sort(lstTableInfo);

			MemoryStream ms = new MemoryStream();
			byte[] padding = new byte[4];
			_buffer = padding;
			HeadTable head = GetTable(TableTag.head) as HeadTable;
			if (_glyf == null) _glyf = GetTable(TableTag.glyf) as GlyphTable;
			// glyf is serialized ahead of the loop so its offsets and index format can be copied
			// into loca and head before those tables are written.
			MemoryStream glyfStream = new MemoryStream();
			if (_glyf != null) _glyf.Save(glyfStream, Mode);
			// Zeroed so the head checksum computed in the loop does not include a previous
			// adjustment.
			head.CheckSumAdjustment = 0;
			LocaTable loca = GetTable(TableTag.loca) as LocaTable;
			if (loca != null) {
				head.IndexToLocFormat = loca.OffsetSize = _glyf.IndexToLocFormat;
				_locaOffsets = loca.Offsets = _glyf.Offsets;
			}
			HorizontalMetrics hmtx = GetTable(TableTag.hmtx) as HorizontalMetrics;
			if (hmtx != null) {
				(GetTable(TableTag.hhea) as HorizontalMetricsHeader).NumberOfMetrics = hmtx.MetricCount;
			}
			long headPos = -1;
			uint headChecksum = 0;
			// Table data starts after the 12-byte header and the 16-byte directory entries.
			uint offset = (uint)(12 + _nTablesNumber * 16);
			for (int j = 0; j < lstTableInfo.Length; j++) {
				ms.Seek(0, SeekOrigin.End);
				long _startPos = ms.Position;
				// Remembers where the checksum-adjustment field of head lands, eight bytes into
				// the table.
				if (lstTableInfo[j].Tag == TableTag.head) headPos = _startPos + 8;
				if (lstTableInfo[j].Tag != TableTag.glyf) GetTable(lstTableInfo[j].Tag).Save(ms, Mode);
				else glyfStream.WriteTo(ms);
				uint length = (uint)(ms.Position - _startPos);
				lstTableInfo[j].Length = length;
				lstTableInfo[j].Offset = offset;
				// The checksum covers the unpadded bytes; CalcTableChecksum treats the missing
				// tail as zeros, which equals the padding added next.
				lstTableInfo[j].Checksum = CalcTableChecksum(SubStream.Create(ms, (int)_startPos, (int)length));
				if (lstTableInfo[j].Tag == TableTag.head) headChecksum = lstTableInfo[j].Checksum;
				// Rounds up to a multiple of four: length 13 gives 3 padding bytes, length 12
				// gives 0.
				int nPadding = (int)((int)(length / 4d + 0.9) * 4 - (long)length);
				ms.Write(_buffer, 0, nPadding);
				offset += (uint)(length / 4d + 0.9) * 4u;
				// Directory entries go straight to the output stream while the table bodies
				// collect in ms, which is appended after the directory.
				stream.Write(System.Text.Encoding.ASCII.GetBytes(TagOf(lstTableInfo[j].Tag)), 0, 4);
				BigEndianWriter.WriteUInt32(stream, lstTableInfo[j].Checksum);
				BigEndianWriter.WriteUInt32(stream, lstTableInfo[j].Offset);
				BigEndianWriter.WriteUInt32(stream, lstTableInfo[j].Length);
			}
			// Patches the adjustment into the already-serialized head bytes; the directory
			// checksum recorded for head was computed before this write.
			if (headPos != -1) {
				ms.Seek(headPos, SeekOrigin.Begin);
				uint adjustment = 0xB1B0AFBA - headChecksum;
				BigEndianWriter.WriteUInt32(ms, adjustment);
				head.CheckSumAdjustment = adjustment;
			}
			_buffer = new byte[ms.Length];
			ms.Seek(0, SeekOrigin.Begin);
			ms.Read(_buffer, 0, _buffer.Length);
			stream.Write(_buffer, 0, _buffer.Length);
			// TableRecord is a struct, so the sorted array holds copies; the new offsets, lengths
			// and checksums must be stored back.
			foreach (TableRecord item in lstTableInfo) {
				_dictTableInfo[item.Tag] = item;
			}
		}
		public List<string> GetTableNames() {
			List<string> names = new List<string>();
			foreach (TableTag tag in _dictTable.Keys) {
				names.Add(TagOf(tag));
			}
			return names;
		}
		internal int Ascent {
			get { return _ascent; }
		}
		internal string Copyright {
			get { return _copyright; }
		}
		internal string Version {
			get { return _version; }
		}
		internal int LineGap {
			get { return _lineGap; }
		}
		internal int Descent {
			get { return _descent; }
		}
		internal CombinedCmapEncoding Encoding {
			get {
				// Built once from post, cmap and the glyph count; Subset clears it.
				if (_encoding == null) _encoding = new CombinedCmapEncoding((PostTable)GetTable(TableTag.post), (CmapTable)GetTable(TableTag.cmap), GlyphCount);
				return _encoding;
			}
		}
		internal int[] BaselineValues {
			get {
				BaselineTable bsln = GetTable(TableTag.bsln) as BaselineTable;
				if (bsln != null) return bsln.BaselineDeltas;
				return null;
			}
		}
		internal IFontWriter GetTable(TableTag tag) {
			if (LoadTable(tag)) return _dictTable[tag];
			return null;
		}
		public IFontWriter GetTable(string tag) {
			return GetTable(GetTag(tag));
		}
		/// <summary>
		/// Cached per glyph; throws if the font has no hmtx table because the cast result is used
		/// directly.
		/// </summary>
		internal int GetAdvanceWidth(int glyphIndex) {
			int width;
			if (_widths.TryGetValue(glyphIndex, out width)) return width;
			HorizontalMetrics hmtx = (HorizontalMetrics)GetTable(TableTag.hmtx);
			width = hmtx.WidthAt(glyphIndex);
			_widths.Set(glyphIndex, width);
			return width;
		}
		/// <summary>
		/// The path is sized from the glyph's bounds and filled from the glyf outline, then cached
		/// per index.
		/// </summary>
		internal PathBuilder GetGlyphPath(int glyphIndex) {
			if (!_dictLine.ContainsKey(glyphIndex)) {
				PathBuilder path = new PathBuilder(GetBounds(glyphIndex));
				ReadLine(glyphIndex).Draw(path);
				_dictLine[glyphIndex] = path;
			}
			return _dictLine[glyphIndex];
		}
		internal Rectangle GetBounds(int glyphIndex) {
			Rectangle rect;
			if (_bounds.TryGetValue(glyphIndex, out rect)) return rect;
			GlyphTable glyf = (GlyphTable)GetTable(TableTag.glyf);
			// Falls back to the CFF glyph set when there is no glyf table.
			if (glyf != null) rect = glyf.GetBBox(glyphIndex);
			else rect = (GetTable(TableTag.CFF) as GlyphTable2).Glyphs.GetBBox(glyphIndex);
			_bounds.Set(glyphIndex, rect);
			return rect;
		}
		internal int UnitsPerEm {
			get { return _unitsPerEm; }
		}
		internal DateTime Created {
			get { return _created; }
		}
		internal Rectangle FontBBox {
			get { return _fontBBox; }
		}
		internal int UnderlinePosition {
			get { return _underlinePosition; }
		}
		internal int UnderlineThickness {
			get { return _underlineThickness; }
		}
		internal double ItalicAngle {
			get { return _italicAngle; }
		}
		internal int GlyphCount {
			get { return _nMaxpNum; }
		}
		internal int WeightClass {
			get { return _weight; }
		}
		internal double Stretch {
			get { return _stretch; }
		}
		internal FontMetricsBlock Ranges {
			get { return _metrics; }
		}
		/// <summary>
		/// Always returns a non-null table, using an empty KerningTable when there is no kern
		/// table; the result is cached until Subset.
		/// </summary>
		internal KerningTable GetKerning() {
			if (_kerning != null) return _kerning;
			IFontWriter table = GetTable(TableTag.kern);
			if (table == null) return _kerning = new KerningTable();
			return _kerning = ((KerningTable2)table).Pairs;
		}
		internal string FullName {
			get { return _fullName; }
		}
		internal EmbeddingLicense Style {
			get { return _embedding; }
		}
		internal string SubFamily {
			get { return _subFamily; }
		}
		internal string FontFamily {
			get { return _fontFamily; }
		}
		internal byte[] SfntVersion {
			get { return _bScalerType; }
		}
	}

	/// <summary>
	/// A directory entry; Save sets checksum, offset and length after the table bytes are written.
	/// </summary>
	internal struct TableRecord : IComparable {
		uint _checksum;
		uint _offset;
		uint _length;
		TableTag _tag;
		public TableRecord(uint checksum, uint offset, uint length, TableTag tag) {
			_checksum = checksum;
			_offset = offset;
			_length = length;
			_tag = tag;
		}
		public TableRecord(TableTag tag) : this(0, 0, 0, tag) {
		}
		public uint Checksum {
			get { return _checksum; }
			set { _checksum = value; }
		}
		public uint Offset {
			get { return _offset; }
			set { _offset = value; }
		}
		public uint Length {
			get { return _length; }
			set { _length = value; }
		}
		public TableTag Tag {
			get { return _tag; }
		}
		/// <summary>
		/// Orders by the tags' string forms, comparing characters by code and then by length.
		/// Example: "OS/2" sorts before "cmap" because 'O' (79) is less than 'c' (99). Non-record
		/// arguments compare as equal.
		/// </summary>
		public int CompareTo(object obj) {
			if (!(obj is TableRecord)) return 0;
			TableRecord other = (TableRecord)obj;
			string s1 = FontFile.TagOf(_tag);
			string s2 = FontFile.TagOf(other.Tag);
			for (int i = 0; i < Math.Min(s1.Length, s2.Length); i++) {
				if (s1[i] != s2[i]) return s1[i] - s2[i];
			}
			return s1.Length - s2.Length;
		}
	}
}
