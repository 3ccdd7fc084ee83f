/*
 * Wraps a TrueType font's raw tables, held by a TrueTypeFont3, and exposes glyph outlines,
 * metrics, names, kerning, subsetting and editing on top of them. Fixed-layout values such as
 * units per em, the font bounding box, fsType and the loca format are read from the table streams
 * at known offsets each time they are asked for. The glyph set (glyf plus loca), the horizontal
 * metrics (hmtx) and the post names are parsed on demand into in-memory collections, each guarded
 * by its own loaded flag. Editing methods change only those collections and numGlyphs, and
 * WriteTables, called by Save, writes whatever was loaded back into the table store before the
 * font file is produced.
 */
using System;
using System.IO;
using System.Xml;
using System.Collections;
using System.Windows.Forms;
using System.Drawing;
using System.Data;
using System.Runtime.Serialization.Formatters.Binary;
using System.Runtime.Serialization.Formatters.Soap;
using System.Resources;
using System.EnterpriseServices;
using System.Security;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography; 
using Dalronia.Core;
using Dalronia.Fonts;


namespace Dalronia.Fonts {
		//,-------------------------------------------------------------------
		//|                             TTFFont
		//|-------------------------------------------------------------------

		internal class TrueTypeFont2 : Programs.Font {

			/// <summary>
			/// Table store every read and write goes through; Dispose sets it to null, after which
			/// any table access throws NullReferenceException.
			/// </summary>
			internal TrueTypeFont3 Tables;
			/// <summary>
			/// Glyph count, first taken from maxp by Init and then kept in step by the insert, add,
			/// remove and clear methods. It bounds the index checks in GetGlyph, ReadGlyph,
			/// GetGlyphBounds and the insert methods.
			/// </summary>
			private int numGlyphs;
			/// <summary>
			/// Horizontal metrics parsed from hmtx by LoadMetrics; only valid while metricsLoaded
			/// is true.
			/// </summary>
			private Programs.LocaTable metrics;
			/// <summary>
			/// Glyph collection built from glyf and loca by LoadGlyphs; only valid while
			/// glyphsLoaded is true.
			/// </summary>
			private TableSet glyphs;
			/// <summary>
			/// Glyph names from post, filled by either LoadPostTable or LoadUnnamedPostTable,
			/// whichever runs first.
			/// </summary>
			private Programs.PostTable postTable;
			/// <summary>
			/// The three flags mark which lazy caches hold data; Init clears them, and WriteTables
			/// writes back only the caches whose flag is set.
			/// </summary>
			private bool metricsLoaded;
			private bool glyphsLoaded;
			private bool postLoaded;

			//__________________________________________________________ TTFFont()
			internal TrueTypeFont2(TrueTypeFont3 tables) {
				// The caller supplies an already parsed table store; Init then checks for glyf and
				// loca and reads the glyph count.
				Tables = tables;
				Init();
			}

			//__________________________________________________________ TTFFont()
			public TrueTypeFont2(System.IO.Stream stream) {
				// The stream is parsed into a new table store before Init reads from it.
				Tables = new TrueTypeFont3(stream);
				Init();
			}

			//__________________________________________________________ TTFFont()
			public TrueTypeFont2(string fileName) {
				// Same as the stream constructor, but the table store opens the named file.
				Tables = new TrueTypeFont3(fileName);
				Init();
			}

			//__________________________________________________________ TTFFont()
			/// <summary>Constructor for the testing Font</summary>
			internal TrueTypeFont2() {
				// Builds a minimal font from scratch by serializing each table into a fresh
				// MemoryStream and registering it with SetTable. The font has four glyphs,
				// matching the four post names and maxp.NumGlyphs, and Init runs last because it
				// needs maxp, glyf and loca to exist.
				Tables = new TrueTypeFont3();
				string familyName = "Untitled", styleName = "Regular", vendor = "Exmp";

				System.IO.MemoryStream s = new System.IO.MemoryStream();
				NameTable names = new NameTable();

				// Name IDs 1 to 6 (family, subfamily, unique ID, full name, version, PostScript
				// name) are written once for each of three platform/encoding/language
				// combinations: Macintosh, Windows Unicode and Unicode.
				names.AddRecordValues(1, 1, 0, 0, familyName);
				names.AddRecordValues(2, 1, 0, 0, styleName);
				names.AddRecordValues(4, 1, 0, 0, familyName + styleName);
				names.AddRecordValues(5, 1, 0, 0, "Version 001.000");
				names.AddRecordValues(6, 1, 0, 0, familyName);
				names.AddRecordValues(3, 1, 0, 0, vendor + ":" + styleName);

				//Windows US English
				names.AddRecordValues(1, 3, 1, 1033, familyName);
				names.AddRecordValues(2, 3, 1, 1033, styleName);
				names.AddRecordValues(4, 3, 1, 1033, familyName + styleName);
				names.AddRecordValues(5, 3, 1, 1033, "Version 001.000");
				names.AddRecordValues(6, 3, 1, 1033, familyName);
				names.AddRecordValues(3, 3, 1, 1033, vendor + ":" + styleName);

				names.AddRecordValues(1, 0, 3, 0, familyName);
				names.AddRecordValues(2, 0, 3, 0, styleName);
				names.AddRecordValues(4, 0, 3, 0, familyName + styleName);
				names.AddRecordValues(5, 0, 3, 0, "Version 001.000");
				names.AddRecordValues(6, 0, 3, 0, familyName);
				names.AddRecordValues(3, 0, 3, 0, vendor + ":" + styleName);

				names.Save(s);
				Tables.SetTable(s, "name");

				// Create default glyf, loca, hmtx, and post tables.
				s = new System.IO.MemoryStream();
				TableSet glyphSet = new TableSet();

				PathCommandList outline = new PathCommandList();
				// Glyph 0 is a box outline: an outer 1024 by 1280 rectangle drawn
				// counter-clockwise from (256,0), and an inner rectangle drawn clockwise from
				// (286,30), so the inner one cuts a hole leaving a 30-unit frame. The Begin
				// operand 1536 equals the advance width hmtx gives glyph 0.
				outline.Append(PathCommandList.PathOpcode.Begin, new object[] { 1536 });
				outline.Append(PathCommandList.PathOpcode.MoveTo, new object[] { 256, 0 });
				outline.Append(PathCommandList.PathOpcode.BeginDraw, null);

				outline.Append(PathCommandList.PathOpcode.LineBy, new object[] { 1024, 0 });
				outline.Append(PathCommandList.PathOpcode.LineBy, new object[] { 0, 1280 });
				outline.Append(PathCommandList.PathOpcode.LineBy, new object[] { -1024, 0 });
				outline.Append(PathCommandList.PathOpcode.EndDraw, null);

				outline.Append(PathCommandList.PathOpcode.MoveTo, new object[] { 286, 30 });
				outline.Append(PathCommandList.PathOpcode.BeginDraw, null);

				outline.Append(PathCommandList.PathOpcode.LineBy, new object[] { 0, 1220 });
				outline.Append(PathCommandList.PathOpcode.LineBy, new object[] { 964, 0 });
				outline.Append(PathCommandList.PathOpcode.LineBy, new object[] { 0, -1220 });
				outline.Append(PathCommandList.PathOpcode.EndDraw, null);

				outline.Append(PathCommandList.PathOpcode.End, null);
				System.IO.MemoryStream outlineData = new System.IO.MemoryStream();
				outline.ReplayFlattened(outlineData);

				// Only glyph 0 gets an outline; glyphs 1 to 3 are empty glyphs.
				glyphSet.Add(Programs.Glyph.Create(outlineData));
				glyphSet.Add(Programs.Glyph.Create());
				glyphSet.Add(Programs.Glyph.Create());
				glyphSet.Add(Programs.Glyph.Create());
				glyphSet.WriteTo(s);
				Tables.SetTable(s, "glyf");

				s = new System.IO.MemoryStream();
				// The loca table comes from the same glyph set so its offsets match the glyf bytes
				// just written.
				glyphSet.WriteOffsetTable(s);
				Tables.SetTable(s, "loca");

				s = new System.IO.MemoryStream();
				Programs.PostTable post = new Programs.PostTable();

				post.Add(".notdef");
				post.Add(".null");
				post.Add("CR");
				post.Add("space");
				post.Save(s);
				post.UnderlinePosition = -154;
				post.UnderlineThickness = 102;
				Tables.SetTable(s, "post");

				s = new System.IO.MemoryStream();
				Programs.Os2Table os2 = new Programs.Os2Table();
				os2.vendorId = CodecUtils.TagFromString(vendor);
				os2.usFirstCharIndex = 32;
				os2.usLastCharIndex = 32;
				os2.xAvgCharWidth = 1536;
				os2.usWinAscent = 1700;
				os2.usWinDescent = 348;
				os2.sTypoAscender = 1490;
				os2.sTypoDescender = -390;
				os2.sTypoLineGap = 300;
				os2.usWinAscent = 1024;
				os2.Save(s);
				Tables.SetTable(s, "OS/2");

				// Create hmtx table.
				s = new System.IO.MemoryStream();
				Programs.LocaTable hmtx = new Programs.LocaTable();
				hmtx.Add(1536, 256);
				hmtx.Add(0, 0);
				hmtx.Add(0, 0);
				hmtx.Add(1536, 0);
				// hmtx.Save reports a count, which is stored in the hhea object in the same way
				// WriteTables does.
				int metricCount = hmtx.Save(s);
				Tables.SetTable(s, "hmtx");

				// Create hhea table.
				s = new System.IO.MemoryStream();
				Programs.HeadTable hhea = new Programs.HeadTable();
				hhea.GlyphDataFormat = metricCount;
				hhea.ChecksumAdjustment = 1536;
				hhea.VersionMajor = 1536;
				hhea.VersionMinor = -348;
				hhea.FontRevision = 50;
				hhea.Save(s);
				Tables.SetTable(s, "hhea");

				// Create head table.
				s = new System.IO.MemoryStream();
				HeadTable2 head = new HeadTable2();
				// Font bounding box stored in head, from -300 to 1800 on both axes.
				head.XMax = 1800;
				head.YMax = 1800;
				head.XMin = -300;
				head.YMin = -300;
				head.Save(s);
				Tables.SetTable(s, "head");

				// Create maxp table.
				s = new System.IO.MemoryStream();
				Programs.MaxpTable maxp = new Programs.MaxpTable();
				// Must stay equal to the number of glyphs added to glyphSet, because Init takes
				// numGlyphs from this value.
				maxp.NumGlyphs = 4;
				maxp.Save(s);
				Tables.SetTable(s, "maxp");
				Init();
			}

			/// <summary>
			/// Stream of the underlying font data as held by the table store.
			/// </summary>
			public override System.IO.Stream DataStream {
				get {
					return Tables.BaseStream;
				}
			}

			/// <summary>
			/// Reads the 16.16 Fixed value at offset 4 of post, which in the TrueType layout is the
			/// italic angle; returns 0 when there is no post table.
			/// </summary>
			public override double Scale {
				get {
					System.IO.Stream table = GetTable("post");
					if(table == null) {
						return 0;
					}

					table.Position = 4;
					return StreamReader.ReadFixed(table);
				}
			}

			public override FontKind Kind {
				get {
					return FontKind.TrueType;
				}
			}

			/// <summary>
			/// Reads the four int16 values at offset 36 of head: the font-wide xMin, yMin, xMax and
			/// yMax.
			/// </summary>
			public override int[] GlyphIds {
				get {
					System.IO.Stream table = Tables.LoadTable("head");
					if(table == null) {
						throw new System.Exception("Required table 'head' is missing in CIDFontType2 font.");
					}

					table.Position = 36;
					int[] res = new int[4];
					for(int i = 0; i < 4; i++) {
						res[i] = StreamReader.ReadInt16(table);
					}
					return res;
				}
			}

			/// <summary>
			/// Reads and writes fsType, the int16 at offset 8 of OS/2. The getter falls back to 4
			/// when OS/2 is absent, and the setter then does nothing. The setter re-parses the
			/// whole table, changes fsType and stores a rewritten copy.
			/// </summary>
			public override int Version {
				get {
					System.IO.Stream table = Tables.LoadTable("OS/2");
					if(table == null) {
						return 4;
					}

					table.Seek(8, System.IO.SeekOrigin.Begin);
					return StreamReader.ReadInt16(table);
				}
				set {
					System.IO.Stream table = Tables.LoadTable("OS/2");
					if(table == null) {
						return;
					}

					Programs.Os2Table os2 = new Programs.Os2Table(table);
					os2.fsType = value;
					System.IO.Stream data = new System.IO.MemoryStream();
					os2.Save(data);
					Tables.SetTable(data, "OS/2");
				}
			}

			/// <summary>
			/// Looks for name ID 6 (PostScript name) in up to three passes: platform 3 with
			/// language 1033, then platform 1 with language 0, then a last pass with a different
			/// second argument. encodingId is not reset between passes, so later passes use
			/// whatever value the earlier call left in it. Returns an empty string when nothing
			/// matches or when name is missing; in the missing case warning 262 is also raised.
			/// </summary>
			public override string FontName {
				get {
					System.IO.Stream table = GetTable("name");
					if(table == null) {
						WarningHandler.Instance().RaiseWarning(262, "Required table 'name' is missing in TrueType font.", false);
						return "";
					}
					NameTable names = new NameTable(table);

					//Search for font name, PostScript name, Windows, Unicode
					//then Apple Unicode, then whatever
					int platformId = 3, encodingId = 0, languageId = 1033;
					int record = names.FindRecordIndex(6, 5, ref platformId, ref encodingId, ref languageId);
					if(record != -1)
						return names.GetValue(record);

					platformId = 1; languageId = 0;
					record = names.FindRecordIndex(6, 7, ref platformId, ref encodingId, ref languageId);
					if(record != -1)
						return names.GetValue(record);

					record = names.FindRecordIndex(6, 0, ref platformId, ref encodingId, ref languageId);
					if(record != -1)
						return names.GetValue(record);

					return "";
				}
			}

			/// <summary>
			/// Returns unitsPerEm, the uint16 at offset 18 of head.
			/// </summary>
			public override int DefaultUnits {
				get {
					System.IO.Stream table = Tables.LoadTable("head");
					if(table == null) {
						throw new System.Exception("Required table 'head' is missing in CIDFontType2 font.");
					}

					table.Seek(18, System.IO.SeekOrigin.Begin);
					return (int)StreamReader.ReadUInt16(table);
				}
			}

			/// <summary>
			/// Only glyph references of type 0 are answered; any other type returns -1.
			/// FillGlyphIds and GetGlyphOutline follow the same rule.
			/// </summary>
			public override int MeasureGlyph(CffGlyphRef reference) {
				if(reference.GlyphType == 0) {
					return GetAdvanceWidth(reference.GlyphIndex);
				} else {
					return -1;
				}
			}

			public override int FillGlyphIds(CffGlyphRef reference, int[] bounds) {
				if(reference.GlyphType == 0) {
					return GetBounds(reference.GlyphIndex, bounds);
				} else {
					return -1;
				}
			}

			public override int GetGlyphOutline(CffGlyphRef reference, CharStringSink sink) {
				if(reference.GlyphType == 0) {
					return DrawGlyph(reference.GlyphIndex, sink);
				}
				else {
					return -1;
				}
			}

			//__________________________________________________________ TTFFont.GetGlyphWidth()
			/// <summary>Get the advance width of the specified glyph</summary>
			/// <param name="glyphIndex">number of glyph</param>
			public int GetAdvanceWidth(int glyphIndex) {
				// Loads hmtx the first time a width is asked for. LoadMetrics either throws or
				// returns true, so the 0 return is only reached if it reports failure.
				if (!metricsLoaded) {
					if (!(metricsLoaded = LoadMetrics())) {
						return 0;
					}
				}
				return metrics.Get(glyphIndex).AdvanceWidth;
			}

			/// <summary>
			/// Reads only the advance from hmtx, where each of the first metricCount glyphs has a
			/// 4-byte record (uint16 advance, int16 left side bearing). Glyphs past that share the
			/// last record's advance. For example, with metricCount 3 and glyph 5 the read starts
			/// at byte 8.
			/// </summary>
			public int GetAdvance(int glyphIndex, int metricCount) {
				byte[] b = new byte[2];
				System.IO.Stream l = Tables.LoadTable("hmtx");
				if(l == null) {
					return 0;
				}

				if(glyphIndex > metricCount - 1) {
					l.Position = (metricCount - 1) * 4;
				}
				else {
					l.Position = glyphIndex * 4;
				}
				l.Read(b, 0, 2);
				return (b[0] << 8) | b[1];
			}

			/// <summary>
			/// Returns a default metric when hmtx is missing.
			/// </summary>
			public HorizontalMetric GetHorizontalMetric(int glyphIndex, int metricCount) {
				HorizontalMetric f;
				f = new HorizontalMetric();
				byte[] b = new byte[4];
				System.IO.Stream l = Tables.LoadTable("hmtx");
				if(l == null) {
					return f;
				}

				if(glyphIndex < metricCount) {
					l.Position = glyphIndex * 4;
					l.Read(b, 0, 4);
					f.AdvanceWidth = (int)StreamReader.ReadUInt16(b, 0);
					f.LeftSideBearing = StreamReader.ReadInt16(b, 2);
				}
				else {
					// For a glyph past the long records, the advance is the last long record's
					// advance. The bearing comes from the int16 array that follows the long
					// records: metricCount*4 + (glyphIndex - metricCount)*2 simplifies to
					// metricCount*2 + glyphIndex*2. For example, metricCount 3 and glyph 5 give
					// byte 16.
					l.Position = (metricCount - 1) * 4;
					l.Read(b, 0, 2);
					f.AdvanceWidth = (b[0] << 8) | b[1];
					l.Position = metricCount * 2 + glyphIndex * 2;
					l.Read(b, 0, 2);
					f.LeftSideBearing = StreamReader.ReadInt16(b, 0);
				}
				return f;
			}

			/// <summary>
			/// GetGlyph has already loaded the glyph set by the time the loaded check runs. The
			/// glyph is drawn with its advance width so the sink receives the horizontal metric
			/// along with the outline.
			/// </summary>
			public int DrawGlyph(int glyphIndex, CharStringSink sink) {
				Programs.Glyph ced = GetGlyph(glyphIndex);
				if(ced == null) {
					return -1;
				}
				if(glyphsLoaded || (glyphsLoaded = LoadGlyphs())) {
					ced.Draw(sink, glyphs, glyphIndex, GetAdvanceWidth(glyphIndex));
					return 0;
				} else {
					return -1;
				}
			}

			/// <summary>
			/// Copies the glyph's own xMin, yMin, xMax and yMax into bounds, which must hold at
			/// least four elements. An unknown index zeroes bounds and returns -1.
			/// </summary>
			public int GetBounds(int glyphIndex, int[] bounds) {
				Programs.Glyph csd = GetGlyph(glyphIndex);
				if(csd == null) {
					bounds[0] = bounds[1] = bounds[2] = bounds[3] = 0;
					return -1;
				}
				int[] glyphBounds = csd.Bounds;
				for(int i = 0; i < 4; i++) {
					bounds[i] = glyphBounds[i];
				}
				return 0;
			}

			/// <summary>
			/// Reads a glyph's bounding box straight from the glyf and loca tables without loading
			/// the glyph set. locaFormat 0 means short loca, where each entry is the offset divided
			/// by 2; any other value means 32-bit offsets.
			/// </summary>
			public int GetGlyphBounds(int glyphIndex, int[] bounds, int locaFormat) {
				if(glyphIndex >= numGlyphs) {
					return -1;
				}
				System.IO.Stream glyf = Tables.LoadTable("glyf");
				if(glyf == null) {
					throw new System.Exception("Required table 'glyf' is missing in TrueType font.");
				}
				System.IO.Stream loca = Tables.LoadTable("loca");
				if(loca == null) {
					throw new System.Exception("Required table 'loca' is missing in TrueType font.");
				}
				byte[] b = new byte[8];
				int start = 0;
				if(locaFormat != 0) {
					start = glyphIndex * 4;
				}
				else {
					start = glyphIndex * 2;
				}
				int end = 0;
				// Entries glyphIndex and glyphIndex+1 are read together because the next entry
				// gives the end of this glyph. For example, short entries 0x0010 and 0x0024 give
				// start 32 and end 72.
				loca.Position = start;
				if(locaFormat != 0) {
					loca.Read(b, 0, 8);
					start = (b[0] << 24) | (b[1] << 16) | (b[2] << 8) | b[3];
					end = (b[4] << 24) | (b[5] << 16) | (b[6] << 8) | b[7];
				}
				else {
					loca.Read(b, 0, 4);
					start = ((b[0] << 8) | b[1]) * 2;
					end = ((b[2] << 8) | b[3]) * 2;
				}
				// Equal offsets mean the glyph has no outline data, so its bounds are zero and -1
				// is returned.
				if(start < end) {
					// Skips the int16 contour count at the start of the glyph record to reach the
					// four int16 bounding values.
					glyf.Position = start + 2;
					glyf.Read(b, 0, 8);
					for(int i = 0; i < 4; i++) {
						bounds[i] = StreamReader.ReadInt16(b, i * 2);
					}
				}
				else {
					bounds[0] = bounds[1] = bounds[2] = bounds[3] = 0;
					return -1;
				}
				return 0;
			}

			/// <summary>
			/// Finds the smallest horizontal gap between two glyphs set side by side. Both outlines
			/// are recorded as figures, and where a left and a right figure share a vertical range,
			/// that range is sampled every 5 units. At each sample y the gap runs from the left
			/// figure's rightmost x to the right figure's leftmost x.
			/// </summary>
			public int GetKerning(int leftGlyph, int rightGlyph) {
				Programs.Glyph leftOutline = GetGlyph(leftGlyph);
				Programs.Glyph rightOutline = GetGlyph(rightGlyph);
				PathRecorder ss = new PathRecorder();
				leftOutline.Draw(ss, glyphs, leftGlyph);
				System.Collections.ArrayList leftFigures = ss.Figures;
				rightOutline.Draw(ss, glyphs, rightGlyph);
				System.Collections.ArrayList rightFigures = ss.Figures;

				// Unlike the other callers, this marks metrics as loaded without checking the
				// result of LoadMetrics.
				if(!metricsLoaded) {
					LoadMetrics();
					metricsLoaded = true;
				}
				HorizontalMetric leftMetric = metrics.Get(leftGlyph);
				HorizontalMetric rightMetric = metrics.Get(rightGlyph);
				int[] leftBounds = new int[4];
				int[] rightBounds = new int[4];

				GetBounds(leftGlyph, leftBounds);
				GetBounds(rightGlyph, rightBounds);

				int resultWidth = int.MaxValue;
				for(int i = 0; i < leftFigures.Count; i++) {
					CffStemRange leftRange = (CffStemRange)leftFigures[i];
					for(int j = 0; j < rightFigures.Count; j++) {
						CffStemRange rightRange = (CffStemRange)rightFigures[j];
						int b = leftRange.Bottom;
						if(rightRange.Bottom > b) {
							b = rightRange.Bottom;
						}
						int t = leftRange.Top;
						if(rightRange.Top < t) {
							t = rightRange.Top;
						}
						if(b <= t) {
							for(int y = b; y <= t; y += 5) {
								int x1 = CurveIntersector.FindExtremeX(leftRange, y, true);
								int x2 = CurveIntersector.FindExtremeX(rightRange, y, false);
								// Each glyph's x is shifted by the difference between its left
								// side bearing and its bounds xMin, so when those agree this
								// reduces to leftAdvance + x2 - x1. For example, advance 1000, x1
								// 900 and x2 50 give a gap of 150.
								int width = x2 - rightBounds[0] + rightMetric.LeftSideBearing + leftMetric.AdvanceWidth - leftMetric.LeftSideBearing + leftBounds[0] - x1;
								if(width < resultWidth)
									resultWidth = width;
							}
						}
					}
				}
				// When no figures overlap vertically, the gap falls back to the left glyph's right
				// side bearing (advance - lsb - (xMax - xMin)) plus the right glyph's left side
				// bearing.
				if(resultWidth == int.MaxValue) {
					resultWidth = leftMetric.AdvanceWidth - leftMetric.LeftSideBearing - leftBounds[2] + leftBounds[0] + rightMetric.LeftSideBearing;
				}
				return resultWidth;
			}

			/// <summary>
			/// Fills subtable 1 of kern with a value for every ordered pair in l, including each
			/// glyph paired with itself, so GetKerning runs l.Count squared times. Each value is
			/// baseWidth minus the measured gap. The table is then stored back through WriteTable;
			/// Save is still needed to write it to a file.
			/// </summary>
			public void WriteKerning(System.Collections.ArrayList l, int baseWidth, bool replace) {
				KerningTable f = null;
				if(GetTable("kern") != null) {
					f = new KerningTable(GetTable("kern"));
				}
				else {
					f = new KerningTable();
				}

				if(replace) {
					// With replace set, the existing subtable 1 is dropped so only pairs from this
					// call remain in it.
					f.RemoveSubtable(1);
				}

				for(int i = 0; i < l.Count; i++) {
					for(int j = 0; j < l.Count; j++) {
						int leftGlyph = (int)l[i];
						int rightGlyph = (int)l[j];
						int width = baseWidth - GetKerning(leftGlyph, rightGlyph);
						// The pair key packs the left glyph into the high 16 bits and the right
						// glyph into the low 16 bits. For example, left 3 and right 7 give 196615.
						f.SetValue((uint)leftGlyph * 65536 + (uint)rightGlyph, width, 1);
					}
				}

				System.IO.Stream s = new System.IO.MemoryStream();
				f.Save(s);
				WriteTable(s, "kern");
			}

			/// <summary>
			/// Returns null for indexes at or past numGlyphs, or if the glyph set cannot be loaded.
			/// </summary>
			public Programs.Glyph GetGlyph(int glyphIndex) {
				if(glyphIndex >= numGlyphs) {
					return null;
				}
				if(!glyphsLoaded) {
					if(!(glyphsLoaded = LoadGlyphs())) {
						return null;
					}
				}
				return glyphs.Get(glyphIndex);
			}

			/// <summary>
			/// Reads one glyph directly from glyf through a SubStream window, using the same loca
			/// decoding as GetGlyphBounds, without touching the cached glyph set.
			/// </summary>
			public Programs.Glyph ReadGlyph(int glyphIndex, int locaFormat) {
				if(glyphIndex >= numGlyphs) {
					return null;
				}
				System.IO.Stream glyf = Tables.LoadTable("glyf");
				if(glyf == null) {
					throw new System.Exception("Required table 'glyf' is missing in TrueType font.");
				}
				System.IO.Stream loca = Tables.LoadTable("loca");
				if(loca == null) {
					throw new System.Exception("Required table 'loca' is missing in TrueType font.");
				}
				int start = 0;
				if(locaFormat != 0) {
					start = glyphIndex * 4;
				}
				else {
					start = glyphIndex * 2;
				}
				int end = 0;
				loca.Position = start;
				byte[] b = new byte[8];
				if(locaFormat != 0) {
					loca.Read(b, 0, 8);
					start = (b[0] << 24) | (b[1] << 16) | (b[2] << 8) | b[3];
					end = (b[4] << 24) | (b[5] << 16) | (b[6] << 8) | b[7];
				}
				else {
					loca.Read(b, 0, 4);
					start = ((b[0] << 8) | b[1]) * 2;
					end = ((b[2] << 8) | b[3]) * 2;
				}
				return Programs.Glyph.Create(new SubStream(glyf, start, end - start));
			}

			/// <summary>
			/// The outline is flattened into glyph bytes and replaces the cached glyph. When
			/// metrics are available, that glyph's left side bearing is set to the outline's xMin
			/// and its advance to the outline's width.
			/// </summary>
			public bool SetGlyphOutline(int glyphIndex, PathCommandList outline) {
				if(glyphIndex >= numGlyphs) {
					return false;
				}
				if(!glyphsLoaded) {
					if(!(glyphsLoaded = LoadGlyphs())) {
						return false;
					}
				}
				System.IO.Stream data = new System.IO.MemoryStream();
				outline.ReplayFlattened(data);
				glyphs.SetAt(Programs.Glyph.Create(data), glyphIndex);
				if(metricsLoaded || (metricsLoaded = LoadMetrics())) {
					HorizontalMetric metric = new HorizontalMetric();
					metric.LeftSideBearing = outline.Bounds[0];
					metric.AdvanceWidth = outline.Width;
					metrics.Set(metric, glyphIndex);
				}
				return true;
			}

			/// <summary>
			/// An index equal to numGlyphs is refused, so glyphs can only be inserted before an
			/// existing one; appending goes through AddGlyph. The glyph, its post name and its
			/// metric are all inserted at the same index so the three lists stay aligned.
			/// </summary>
			public bool InsertGlyph(int glyphIndex, Programs.Glyph glyph, string glyphName, int advanceWidth, int leftSideBearing) {
				if(glyphIndex >= numGlyphs) {
					return false;
				}
				if(!glyphsLoaded) {
					if(!(glyphsLoaded = LoadGlyphs())) {
						return false;
					}
				}
				if(!postLoaded) {
					postLoaded = LoadPostTable();
				}
				glyphs.Insert(glyph, glyphIndex);
				postTable.InsertName(glyphIndex, glyphName);
				if(metricsLoaded || (metricsLoaded = LoadMetrics())) {
					HorizontalMetric metric = new HorizontalMetric();
					metric.LeftSideBearing = leftSideBearing;
					metric.AdvanceWidth = advanceWidth;
					metrics.Insert(metric, glyphIndex);
				}
				numGlyphs++;
				return true;
			}

			/// <summary>
			/// Same as InsertGlyph, except the glyph is built by flattening the given outline.
			/// </summary>
			public bool InsertGlyphOutline(int glyphIndex, PathCommandList outline, string glyphName, int advanceWidth, int leftSideBearing) {
				if(glyphIndex >= numGlyphs) {
					return false;
				}
				if(!glyphsLoaded) {
					if(!(glyphsLoaded = LoadGlyphs())) {
						return false;
					}
				}
				if(!postLoaded) {
					postLoaded = LoadPostTable();
				}
				System.IO.Stream data = new System.IO.MemoryStream();
				outline.ReplayFlattened(data);
				glyphs.Insert(Programs.Glyph.Create(data), glyphIndex);
				postTable.InsertName(glyphIndex, glyphName);
				if(metricsLoaded || (metricsLoaded = LoadMetrics())) {
					HorizontalMetric metric = new HorizontalMetric();
					metric.LeftSideBearing = leftSideBearing;
					metric.AdvanceWidth = advanceWidth;
					metrics.Insert(metric, glyphIndex);
				}
				numGlyphs++;
				return true;
			}

			/// <summary>
			/// Appends the glyph, its name and its metric at the end of their lists.
			/// </summary>
			public bool AddGlyph(Programs.Glyph glyph, string glyphName, int advanceWidth, int leftSideBearing) {
				if(!glyphsLoaded) {
					if(!(glyphsLoaded = LoadGlyphs())) {
						return false;
					}
				}
				if(!postLoaded) {
					postLoaded = LoadPostTable();
				}
				glyphs.Add(glyph);
				postTable.Add(glyphName);
				if(metricsLoaded || (metricsLoaded = LoadMetrics())) {
					HorizontalMetric metric = new HorizontalMetric();
					metric.LeftSideBearing = leftSideBearing;
					metric.AdvanceWidth = advanceWidth;
					metrics.Add(metric);
				}
				numGlyphs++;
				return true;
			}

			/// <summary>
			/// A null name is replaced with "ugly" before the glyph is appended.
			/// </summary>
			public bool AddGlyphOutline(PathCommandList outline, string glyphName, int advanceWidth, int leftSideBearing) {
				if(glyphName == null) {
					glyphName = "ugly";
				}
				if(!glyphsLoaded) {
					if(!(glyphsLoaded = LoadGlyphs())) {
						return false;
					}
				}
				if(!postLoaded) {
					postLoaded = LoadPostTable();
				}
				System.IO.MemoryStream data = new System.IO.MemoryStream();
				outline.ReplayFlattened(data);
				glyphs.Add(Programs.Glyph.Create(data));
				postTable.Add(glyphName);
				if(metricsLoaded || (metricsLoaded = LoadMetrics())) {
					HorizontalMetric metric = new HorizontalMetric();
					metric.LeftSideBearing = leftSideBearing;
					metric.AdvanceWidth = advanceWidth;
					metrics.Add(metric);
				}
				numGlyphs++;
				return true;
			}

			/// <summary>
			/// Appends the glyph and its metric, but adds no post name.
			/// </summary>
			public bool AppendGlyph(Programs.Glyph glyph, int advanceWidth, int leftSideBearing) {
				if(!glyphsLoaded) {
					if(!(glyphsLoaded = LoadGlyphs())) {
						return false;
					}
				}
				glyphs.Add(glyph);
				if(metricsLoaded || (metricsLoaded = LoadMetrics())) {
					HorizontalMetric metric = new HorizontalMetric();
					metric.LeftSideBearing = leftSideBearing;
					metric.AdvanceWidth = advanceWidth;
					metrics.Add(metric);
				}
				numGlyphs++;
				return true;
			}

			/// <summary>
			/// The range check is left to glyphs.SetAt; metrics are only changed when SetAt reports
			/// success.
			/// </summary>
			public bool SetGlyph(int glyphIndex, Programs.Glyph glyph, int advanceWidth, int leftSideBearing) {
				if(!glyphsLoaded) {
					if(!(glyphsLoaded = LoadGlyphs())) {
						return false;
					}
				}
				if(!glyphs.SetAt(glyph, glyphIndex)) {
					return false;
				}
				if(metricsLoaded || (metricsLoaded = LoadMetrics())) {
					HorizontalMetric metric = new HorizontalMetric();
					metric.LeftSideBearing = leftSideBearing;
					metric.AdvanceWidth = advanceWidth;
					metrics.Set(metric, glyphIndex);
				}
				return true;
			}

			/// <summary>
			/// The glyph is removed first, and the name and metric are dropped only if that removal
			/// succeeded.
			/// </summary>
			public virtual bool RemoveGlyph(int glyphIndex) {
				if(!glyphsLoaded) {
					if(!(glyphsLoaded = LoadGlyphs())) {
						return false;
					}
				}
				if(!glyphs.RemoveAt(glyphIndex)) {
					return false;
				}
				if(!postLoaded) {
					postLoaded = LoadPostTable();
				}
				postTable.RemoveName(glyphIndex);
				if(metricsLoaded || (metricsLoaded = LoadMetrics())) {
					metrics.RemoveEntry(glyphIndex);
				}
				numGlyphs--;
				return true;
			}

			/// <summary>
			/// Replaces the glyph and metric caches with empty collections and marks them loaded,
			/// so later access does not reload the old glyf and hmtx data. The post names are
			/// loaded and then cleared.
			/// </summary>
			public virtual bool Clear2() {
				glyphs = new TableSet();
				glyphsLoaded = true;
				if(!postLoaded) {
					postLoaded = LoadPostTable();
				}
				postTable.Clear();
				metrics = new Programs.LocaTable();
				metricsLoaded = true;
				numGlyphs = 0;
				return true;
			}

			/// <summary>
			/// Replaces or adds the named table in the store; the change reaches a file only when
			/// Save is called.
			/// </summary>
			public void WriteTable(System.IO.Stream data, string name) {
				Tables.SetTable(data, name);
			}

			public System.IO.Stream GetTable(string name) {
				return Tables.LoadTable(name);
			}

			// The names OpenTypeFont gives the same two calls.
			public void ReplaceTable(System.IO.Stream data, string name) {
				WriteTable(data, name);
			}

			public System.IO.Stream GetTableStream(string name) {
				return GetTable(name);
			}

			/// <summary>
			/// Returns whatever Tables.FindTableOffset reports for the tag.
			/// </summary>
			public int GetTableLength(string name) {
				return Tables.FindTableOffset(name);
			}

			public System.Collections.Hashtable TableDirectory {
				get {
					return Tables.TableOffsets;
				}
			}

			/// <summary>
			/// Loads the glyph set on first access.
			/// </summary>
			public TableSet Glyphs {
				get {
					if(!glyphsLoaded) {
						glyphsLoaded = LoadGlyphs();
					}
					return glyphs;
				}
			}

			public Programs.LocaTable Metrics {
				get {
					if(!metricsLoaded) {
						metricsLoaded = LoadMetrics();
					}
					return metrics;
				}
			}

			/// <summary>
			/// Setting the count changes only this field; it does not add or remove glyphs.
			/// </summary>
			public int GlyphCount {
				get {
					return numGlyphs;
				}
				set {
					numGlyphs = value;
				}
			}

			public Programs.PostTable GlyphNames {
				get {
					if(!postLoaded) {
						postLoaded = LoadPostTable();
					}
					return postTable;
				}
			}

			/// <summary>
			/// Shares postTable and postLoaded with GlyphNames, so whichever property is read first
			/// decides which loader fills the table.
			/// </summary>
			public Programs.PostTable UnnamedGlyphNames {
				get {
					if(!postLoaded) {
						postLoaded = LoadUnnamedPostTable();
					}
					return postTable;
				}
			}

			/// <summary>
			/// Refuses to subset when bit 8 (256) of fsType is set, which in OS/2 marks a font that
			/// must not be subset. Every id in glyphIds must be below GlyphCount, otherwise the
			/// array writes throw.
			/// </summary>
			public bool Subset(int[] glyphIds, ref string tag, string requestedTag) {
				if((Version & 256) != 0) {
					return false;
				}

				int count = GlyphCount;
				byte[] used = new byte[count];
				byte[] pending = new byte[count];
				int i;
				for(i = 0; i < glyphIds.Length; i++) {
					used[glyphIds[i]] = 1;
					pending[glyphIds[i]] = 1;
				}
				bool repeat = false;
				System.IO.Stream loc = Tables.LoadTable("loca");
				System.IO.Stream glyf = Tables.LoadTable("glyf");
				if(glyf == null) {
					throw new System.Exception("Required table 'glyf' is missing in TrueType font.");
				}
				if(loc == null) {
					throw new System.Exception("Required table 'loca' is missing in TrueType font.");
				}
				// The loop runs until a full pass finds no new glyph. repeat is set to false
				// whenever a composite glyph names a component not yet used, and that component is
				// queued in pending for the next pass.
				while(!repeat) {
					repeat = true;
					for(int j = 0; j < count; j++) {
						if(pending[j] == 0)
							continue;
						if(LongLocaFormat != 0) {
							loc.Position = j * 4;
							glyf.Position = (int)StreamReader.ReadUInt32(loc);
						}
						else {
							loc.Position = j * 2;
							glyf.Position = (int)(StreamReader.ReadUInt16(loc) * 2);
						}

						// A contour count of -1 marks a composite glyph; the 8 bytes skipped next
						// are its bounding box.
						if(StreamReader.ReadInt16(glyf) == -1) {
							glyf.Position += 8;
							int flags = 0;
							bool continue2 = false;
							do {
								flags = (int)StreamReader.ReadUInt16(glyf);
								int glyph = (int)StreamReader.ReadUInt16(glyf);
								if(glyph < count) {
									if(used[glyph] == 0) {
										repeat = false;
										pending[glyph] = 1;
									}
									used[glyph] = 1;
								}
								// Skips a component's arguments: 2 bytes, or 4 when flag bit 1
								// says they are words. It also skips its transform: 2 bytes for
								// one scale (8), 4 for separate x and y scales (64), or 8 for a
								// 2x2 matrix (128). Flag 32 means more components follow.
								int skip = 2 + 2 * (flags & 1);
								if((flags & 8) != 0)
									skip += 2;
								else if((flags & 64) != 0)
									skip += 4;
								else if((flags & 128) != 0)
									skip += 8;
								glyf.Seek(skip, System.IO.SeekOrigin.Current);
							} while((flags & 32) != 0 && !continue2);
						}
						pending[j] = 0;
					}
				}

				TableSet subset = new TableSet(glyf, loc, LongLocaFormat, count);
				int glyphOffset, glyphSize;
				// Unused glyphs become empty glyphs, which keeps every glyph index unchanged.
				for(int j = 0; j < count; j++) {
					if(used[j] == 0) {
						subset.Add(Programs.Glyph.Create(new System.IO.MemoryStream()));
					}
					else {
						if(LongLocaFormat != 0) {
							loc.Position = j * 4;
							glyphOffset = (int)StreamReader.ReadUInt32(loc);
							// The second read is the next loca entry, so glyphSize holds the end
							// offset, and the length is glyphSize minus glyphOffset.
							glyphSize = (int)StreamReader.ReadUInt32(loc);
						}
						else {
							loc.Position = j * 2;
							glyphOffset = (int)StreamReader.ReadUInt16(loc) * 2;
							glyphSize = (int)StreamReader.ReadUInt16(loc) * 2;
						}
						subset.Add(Programs.Glyph.Create(new SubStream(glyf, glyphOffset, glyphSize - glyphOffset)));
					}
				}

				System.Random random = new System.Random();
				char[] tagChars = new char[6];
				// Without a requested tag, six random capital letters are used. A requested tag
				// must have at least six characters, because tag[0] to tag[5] are read below.
				if(requestedTag.Length == 0) {
					for(i = 0; i < 6; i++) {
						tagChars[i] = (char)('A' + random.Next(25));
					}
					tag = new string(tagChars);
				}
				else {
					tag = requestedTag;
				}
				// Holds the tag and '+' as seven two-byte characters with a zero high byte, the
				// form used for the platform 3 name strings.
				byte[] re = new byte[14];
				for(int i2 = 0; i2 < 6; i2++) {
					re[2 * i2] = 0;
					re[2 * i2 + 1] = (byte)tag[i2];
				}
				re[12] = 0;
				re[13] = (byte)'+';

				NameTable names = new NameTable(GetTable("name"));
				NameRecord r = null;
				for(int i1 = 0; i1 < names.Count; i1++) {
					r = names.Get(i1);
					if(r.NameIdentifier == 6) {
						if(r.PlatformId == 3) {
							// An existing seven-character prefix ending in '+' is replaced rather
							// than stacked. For example, "XYZABC+Arial" becomes "ABCDEF+Arial",
							// and "Arial" also becomes "ABCDEF+Arial".
							if(r.value.Length > 6 && r.value[6] == '+') {
								r.value = CodecUtils.BytesToString(re) + r.value.Substring(7, r.value.Length - 7);
							}
							else {
								r.value = CodecUtils.BytesToString(re) + r.value;
							}
						}
						else {
							if(r.value.Length > 6 && r.value[6] == '+') {
								r.value = tag + '+' + r.value.Substring(7, r.value.Length - 7);
							}
							else {
								r.value = tag + '+' + r.value;
							}
						}
					}
				}
				return true;
			}

			//__________________________________________________________ TTFFont.Save()
			public int Save(System.IO.Stream stream) {
				// The version bytes 00 01 00 00 are the sfnt version of a TrueType outline font.
				// WriteTables must run first so cached edits reach the table store before it is
				// written.
				byte[] version;
				byte[] versionBytes = { 0, 0, 0, 0 };
				versionBytes[1] = 1;
				version = versionBytes;
				WriteTables();
				Tables.WriteFontOrdered(stream, version);
				return 1;
			}

			//__________________________________________________________ TTFFont.Save()
			public int Save(string fileName) {
				byte[] version;
				System.IO.FileStream file;

				byte[] versionBytes = { 0, 0, 0, 0 };
				versionBytes[1] = 1;

				version = versionBytes;
				// FileMode.Create overwrites an existing file.
				file = new System.IO.FileStream(fileName, System.IO.FileMode.Create);
				file.SetLength(0);
				WriteTables();
				Tables.WriteFontOrdered(file, version);
				file.Close();
				return 1;
			}

			/// <summary>
			/// The requested kind is not consulted; the whole font is written.
			/// </summary>
			public override int SaveTable(FontKind type, System.IO.Stream stream) {
				return Save(stream);
			}

			/// <summary>
			/// Resets all lazy caches so they reload from the current tables. maxp is read first,
			/// so a missing maxp throws before the glyf and loca checks.
			/// </summary>
			internal void Init() {
				metricsLoaded = false;
				glyphsLoaded = false;
				postLoaded = false;

				metrics = null;
				glyphs = null;
				postTable = null;

				numGlyphs = ReadGlyphCount;
				if(Tables.LoadTable("glyf") == null) {
					throw new System.Exception("Required table 'glyf' is missing in TrueType font.");
				}
				if(Tables.LoadTable("loca") == null) {
					throw new System.Exception("Required table 'loca' is missing in TrueType font.");
				}
			}

			//__________________________________________________________ GetGlyphCollection()
			private bool LoadGlyphs() {
				System.IO.Stream glyf = Tables.LoadTable("glyf");
				if(glyf == null) {
					throw new System.Exception("Required table 'glyf' is missing in TrueType font.");
				}
				System.IO.Stream loca = Tables.LoadTable("loca");
				if(loca == null) {
					throw new System.Exception("Required table 'loca' is missing in TrueType font.");
				}
				// The loca format comes from head, and numGlyphs decides how many loca entries are
				// read.
				glyphs = new TableSet(glyf, loca, LongLocaFormat, numGlyphs);
				return true;
			}

			/// <summary>
			/// Reads numberOfHMetrics, the uint16 at offset 34 of hhea, which is the number of long
			/// records in hmtx.
			/// </summary>
			protected int MetricCount {
				get {
					System.IO.Stream hhea = GetTable("hhea");
					if(hhea == null) {
						throw new System.Exception("Required table 'hhea' is missing in TrueType font.");
					}
					hhea.Seek(34, System.IO.SeekOrigin.Begin);
					return (int)StreamReader.ReadUInt16(hhea);
				}
			}

			/// <summary>
			/// Reads indexToLocFormat, the int16 at offset 50 of head: 0 for short loca offsets,
			/// any other value for 32-bit offsets.
			/// </summary>
			protected int LongLocaFormat {
				get {
					System.IO.Stream head = Tables.LoadTable("head");
					if(head == null) {
						throw new System.Exception("Required table 'head' is missing in TrueType font.");
					}
					head.Seek(50, System.IO.SeekOrigin.Begin);
					return StreamReader.ReadInt16(head);
				}
			}

			//__________________________________________________________ GetHtmtCollection()
			private bool LoadMetrics() {
				System.IO.Stream hmtx = GetTable("hmtx");
				if(hmtx == null) {
					throw new System.Exception("Required table 'hmtx' is missing in TrueType font.");
				}

				metrics = new Programs.LocaTable(hmtx, MetricCount);
				return true;
			}

			//__________________________________________________________ getPostCollectionX()
			private bool LoadPostTable() {
				// A missing post raises warning 264 and is replaced with numbered glyph names. A
				// post that lists no glyphs gets its names reset to numGlyphs entries.
				System.IO.Stream post = GetTable("post");
				if(post == null) {
					WarningHandler.Instance().RaiseWarning(264, "Required table 'post' is missing in TrueType font.", false);
				}
				if(post == null) {
					postTable = Programs.PostTable.CreateNumbered(numGlyphs);
				}
				else {
					postTable = new Programs.PostTable(post);
				}
				if(postTable.GlyphCount == 0) {
					postTable.ResetGlyphNames(numGlyphs);
				}
				return true;
			}

			//__________________________________________________________ getPostCollectionX()
			private bool LoadUnnamedPostTable() {
				// Loads post with the extra true flag, or an empty post table when the stream is
				// missing.
				System.IO.Stream post = GetTable("post");
				if(post == null) {
					WarningHandler.Instance().RaiseWarning(264, "Required table 'post' is missing in TrueType font.", false);
				}
				if(post == null) {
					postTable = new Programs.PostTable();
				}
				else {
					postTable = new Programs.PostTable(post, true);
				}
				return true;
			}

			/// <summary>
			/// post is written only when it was loaded and modified. glyf, loca, head and maxp are
			/// rebuilt together when the glyph set is modified. hhea and hmtx are rewritten
			/// whenever metrics were loaded, modified or not.
			/// </summary>
			protected void WriteTables() {
				if(postLoaded) {
					if(postTable.IsModified) {
						System.IO.Stream data = new System.IO.MemoryStream();
						postTable.Save(data);
						WriteTable(data, "post");
					}
				}

				if(glyphsLoaded) {
					if(glyphs.IsModified) {
						System.IO.Stream glyf = new System.IO.MemoryStream();
						System.IO.Stream loca = new System.IO.MemoryStream();
						System.IO.Stream maxpData = new System.IO.MemoryStream();
						System.IO.Stream headData = new System.IO.MemoryStream();
						Programs.MaxpTable maxp = new Programs.MaxpTable(GetTable("maxp"));
						maxp.NumGlyphs = numGlyphs;
						HeadTable2 head = new HeadTable2(GetTable("head"));
						glyphs.WriteTo(glyf);
						// WriteOffsetTable reports the loca format it used, and head must record
						// that same format so later reads decode loca correctly.
						head.IndexToLocFormat = glyphs.WriteOffsetTable(loca);
						head.Save(headData);
						// The maximum contour and point counts are recomputed from scratch as the
						// largest values over all current glyphs.
						maxp.MaxContours = maxp.MaxPoints = 0;
						for(int i = 0; i < numGlyphs; i++) {
							int j = glyphs.Get(i).ContourCount;
							maxp.MaxContours = (maxp.MaxContours > j) ? maxp.MaxContours : j;
							j = glyphs.Get(i).PointCount;
							maxp.MaxPoints = (maxp.MaxPoints > j) ? maxp.MaxPoints : j;
						}
						maxp.Save(maxpData);
						WriteTable(glyf, "glyf");
						WriteTable(loca, "loca");
						WriteTable(headData, "head");
						WriteTable(maxpData, "maxp");
					}
				}

				if(metricsLoaded) {
					System.IO.Stream hheaData = new System.IO.MemoryStream();
					System.IO.Stream hmtxData = new System.IO.MemoryStream();
					Programs.HeadTable hhea = new Programs.HeadTable(GetTable("hhea"));
					// The count returned by the hmtx writer is stored in hhea so the two tables
					// stay consistent.
					hhea.GlyphDataFormat = metrics.Save(hmtxData);
					hhea.Save(hheaData);

					WriteTable(hheaData, "hhea");
					WriteTable(hmtxData, "hmtx");
				}
			}

			/// <summary>
			/// Reads numGlyphs, the uint16 at offset 4 of maxp, and throws when maxp is missing.
			/// </summary>
			private int ReadGlyphCount {
				get {
					System.IO.Stream maxp = Tables.LoadTable("maxp");
					if(maxp != null) {
						maxp.Seek(4, System.IO.SeekOrigin.Begin);
						byte[] b = new byte[2];
						maxp.Read(b, 0, 2);
						return (int)StreamReader.ReadUInt16(b);
					}
					else {
						throw new System.Exception("Required table 'maxp' is missing in TrueType font.");
					}
				}
			}

			//__________________________________________________________ Close()
			internal void Dispose() {
				// Drops every cache and the table store; the object cannot be used afterwards.
				metrics = null;
				glyphs = null;
				postTable = null;
				Tables = null;
			}

		}
}
