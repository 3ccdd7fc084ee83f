using System;
using System.Collections;
using System.IO;

namespace Dalronia.Fonts
{
	/// <summary>
	/// Builds the TrueType/OpenType tables a CFF font needs when it is wrapped as an OpenType font
	/// ('head', 'cmap', 'name', 'post', 'OS/2'), and the CFF string ids and 'cmap' merge a TrueType
	/// font needs when it is written as a CFF (OpenType) font.
	/// </summary>
	internal class FontTableBuilder
	{
		private FontTableBuilder()
		{
		}

		/// <summary>
		/// The 'head' table: font box (xMin, yMin, xMax, yMax), mac style bits and units per em.
		/// </summary>
		public static Stream CreateEncoderStream(int[] fontBox, byte macStyle, int unitsPerEm)
		{
			HeadTable2 head = new HeadTable2();
			head.XMin = fontBox[0];
			head.YMin = fontBox[1];
			head.XMax = fontBox[2];
			head.YMax = fontBox[3];
			head.MacStyle = macStyle;
			head.UnitsPerEm = unitsPerEm;
			MemoryStream stream = new MemoryStream();
			head.Save(stream);
			return stream;
		}

		/// <summary>
		/// The glyph name of each glyph of the CFF font, by glyph index.
		/// </summary>
		internal static string[] GetGlyphNames(CffFontFile font)
		{
			int count = font.GlyphCount;
			string[] names = new string[count];
			GlyphEncodingTable charset = font.Charset;
			for (int glyphIndex = 0; glyphIndex < count; glyphIndex++)
			{
				names[glyphIndex] = font.GetString(charset.GetGlyph(glyphIndex));
			}
			return names;
		}

		/// <summary>
		/// Maps each glyph whose name stands for a Unicode value (Adobe Glyph List, "uniXXXX") into a
		/// Windows Unicode (3, 1) subtable, the Mac Roman characters into a Macintosh (1, 0)
		/// subtable, marks the Unicode ranges met and gives the first and last character mapped.
		/// The first glyph of a name keeps the character.
		/// </summary>
		internal static Stream BuildCmapFromNames(string[] glyphNames, ref int firstChar, ref int lastChar, UnicodeRangeTable unicodeRanges)
		{
			Programs.CmapTable unicode = new Programs.CmapTable();
			unicode.PlatformId = 3;
			unicode.SpecificId = 1;
			Programs.CmapTable mac = new Programs.CmapTable();
			mac.PlatformId = 1;
			mac.SpecificId = 0;

			Hashtable glyphOfCode = new Hashtable();
			firstChar = 0xFFFF;
			lastChar = 0;
			for (int glyphIndex = 1; glyphIndex < glyphNames.Length; glyphIndex++)
			{
				int code = AdobeGlyphList.GetUnicode(glyphNames[glyphIndex]);
				if (code < 0 || code > 0xFFFF || glyphOfCode.ContainsKey(code))
					continue;
				glyphOfCode[code] = glyphIndex;
				unicode.SetGlyph(code, glyphIndex);
				unicodeRanges.MarkCharacter(code);
				if (code < firstChar) firstChar = code;
				if (code > lastChar) lastChar = code;
			}
			if (glyphOfCode.Count == 0)
				firstChar = 0;

			for (int code = 0; code < 256 && code < StandardStrings.MacRomanToUnicode.Length; code++)
			{
				object glyph = glyphOfCode[StandardStrings.MacRomanToUnicode[code]];
				if (glyph != null)
					mac.SetGlyph(code, (int)glyph);
			}

			CmapBuilder builder = new CmapBuilder();
			builder.AddCmap(mac);
			builder.AddCmap(unicode);
			MemoryStream stream = new MemoryStream();
			builder.Save(stream);
			return stream;
		}

		/// <summary>
		/// The 'cmap' table of a CFF font, from its glyph names.
		/// </summary>
		public static Stream BuildCmapStream(CffFontFile font, ref int firstChar, ref int lastChar, UnicodeRangeTable unicodeRanges)
		{
			return BuildCmapFromNames(GetGlyphNames(font), ref firstChar, ref lastChar, unicodeRanges);
		}

		/// <summary>
		/// Writes a name record for the Macintosh Roman and the Windows Unicode (US English)
		/// platforms.
		/// </summary>
		internal static void SetName(NameTable table, int nameId, string text)
		{
			if (text == null || text.Length == 0)
				return;
			table.AddRecordValues(nameId, 1, 0, 0, text);
			table.AddRecordValues(nameId, 3, 1, 0x409, text);
		}

		private static string GetDictString(CffFontFile font, string key)
		{
			ArrayValue values = font[key] as ArrayValue;
			if (values == null || values.Count == 0)
				return null;
			IntegerValue id = values[0] as IntegerValue;
			if (id == null)
				return null;
			return font.GetString(id.AsInt);
		}

		/// <summary>
		/// The 'name' table of a CFF font: notice, family, subfamily, full name, version and
		/// PostScript name from its top dictionary, written into the given table (a new one when
		/// none is given).
		/// </summary>
		public static Stream BuildNameTable(CffFontFile font, NameTable table)
		{
			if (table == null)
				table = new NameTable();
			SetName(table, 0, GetDictString(font, PostScriptKeywords.Notice));
			SetName(table, 1, font.FamilyName);
			SetName(table, 2, font.SubfamilyName);
			SetName(table, 4, font.FullName);
			string version = GetDictString(font, PostScriptKeywords.Version);
			if (version != null)
				SetName(table, 5, "Version " + version);
			SetName(table, 6, font.FontName);
			MemoryStream stream = new MemoryStream();
			table.Save(stream);
			return stream;
		}

		private static double GetDictNumber(CffFontFile font, string key, double defaultValue)
		{
			ArrayValue values = font[key] as ArrayValue;
			if (values == null || values.Count == 0)
				return defaultValue;
			NumericBase number = values[0] as NumericBase;
			if (number == null)
				return defaultValue;
			return number.AsDouble;
		}

		/// <summary>
		/// The 'post' table of a CFF font: italic angle, underline and pitch from the top
		/// dictionary; the glyph names are written unless the short version (format 3, no names)
		/// is asked for.
		/// </summary>
		public static Stream BuildPostTable(CffFontFile font, bool shortVersion)
		{
			Programs.PostTable post = new Programs.PostTable();
			post.ItalicAngle = GetDictNumber(font, PostScriptKeywords.ItalicAngle, 0);
			post.UnderlinePosition = (int)GetDictNumber(font, PostScriptKeywords.UnderlinePosition, -100);
			post.UnderlineThickness = (int)GetDictNumber(font, PostScriptKeywords.UnderlineThickness, 50);
			ArrayValue pitch = font[PostScriptKeywords.IsFixedPitch] as ArrayValue;
			post.FixedPitch = (pitch != null && pitch.Count > 0 && pitch[0].IsTrue) ? 1 : 0;
			if (!shortVersion)
			{
				foreach (string name in GetGlyphNames(font))
					post.Add(name);
			}
			MemoryStream stream = new MemoryStream();
			post.Save(stream);
			return stream;
		}

		internal static bool IsBoldWeight(string weight)
		{
			return weight == "Semi-bold" || weight == "Demi-bold" || weight == "Bold" ||
				weight == "Extra-Bold" || weight == "Ultra-bold" || weight == "Black" || weight == "Heavy";
		}

		/// <summary>
		/// Fills an 'OS/2' table from the font's measures: the average of the non-zero advance
		/// widths, weight and selection flags, first/last character and Unicode ranges, the
		/// typographic and Windows ascent/descent from the font box (xMin, yMin, xMax, yMax).
		/// </summary>
		internal static Stream BuildOs2(int[] widths, string weight, double italicAngle, int firstChar, int lastChar, UnicodeRangeTable unicodeRanges, int[] fontBox)
		{
			Programs.Os2Table os2 = new Programs.Os2Table();
			long sum = 0;
			int count = 0;
			foreach (int width in widths)
			{
				if (width != 0)
				{
					sum += width;
					count++;
				}
			}
			os2.xAvgCharWidth = count == 0 ? 0 : (int)(sum / count);
			bool bold = IsBoldWeight(weight);
			os2.usWeightClass = bold ? 700 : 400;
			int selection = 0;
			if (italicAngle != 0) selection |= 0x01;
			if (bold) selection |= 0x20;
			if (selection == 0) selection = 0x40;
			os2.fsSelection = selection;
			os2.usFirstCharIndex = firstChar;
			os2.usLastCharIndex = lastChar;
			os2.unicodeRange = new uint[] { unicodeRanges.Set1Bits, unicodeRanges.Set2Bits, unicodeRanges.Set3Bits, unicodeRanges.Set4Bits };
			os2.sTypoAscender = fontBox[3];
			os2.sTypoDescender = fontBox[1];
			os2.usWinAscent = fontBox[3];
			os2.usWinDescent = -fontBox[1];
			MemoryStream stream = new MemoryStream();
			os2.Save(stream);
			return stream;
		}

		/// <summary>
		/// The 'OS/2' table of a CFF font.
		/// </summary>
		public static Stream BuildOs2Table(CffFontFile font, uint firstChar, uint lastChar, UnicodeRangeTable unicodeRanges, int[] fontBox)
		{
			int count = font.GlyphCount;
			int[] widths = new int[count];
			for (int glyphIndex = 0; glyphIndex < count; glyphIndex++)
				widths[glyphIndex] = font.GetGlyphWidth(glyphIndex);
			return BuildOs2(widths, GetDictString(font, PostScriptKeywords.Weight),
				GetDictNumber(font, PostScriptKeywords.ItalicAngle, 0), (int)firstChar, (int)lastChar, unicodeRanges, fontBox);
		}

		/// <summary>
		/// The CFF string id of a name: its index among the standard strings, else 391 plus its
		/// index among the font's own strings (added at the end when new).
		/// </summary>
		public static int FindGlyphIndex(string name, ArrayList strings)
		{
			int index = Array.IndexOf(StandardStrings.Names, name);
			if (index >= 0 && index < 391)
				return index;
			index = strings.IndexOf(name);
			if (index < 0)
			{
				strings.Add(name);
				index = strings.Count - 1;
			}
			return 391 + index;
		}

		private static int ReadUInt16(Stream stream)
		{
			int high = stream.ReadByte();
			int low = stream.ReadByte();
			return (high << 8) | low;
		}

		/// <summary>
		/// Writes the 'cmap' table again with the given Macintosh subtable in place of the table's
		/// own subtable of that platform and encoding (added when the table has none). Gives null
		/// when there is nothing to merge (no subtable given, or it was not changed), so the
		/// caller copies the table unchanged.
		/// </summary>
		public static Stream MergeCmapTable(Stream cmap, Programs.CmapTable macTable)
		{
			if (cmap == null || macTable == null || !macTable.Modified)
				return null;

			cmap.Seek(2, SeekOrigin.Begin);
			int count = ReadUInt16(cmap);
			int[] platforms = new int[count];
			int[] encodings = new int[count];
			int[] offsets = new int[count];
			for (int i = 0; i < count; i++)
			{
				platforms[i] = ReadUInt16(cmap);
				encodings[i] = ReadUInt16(cmap);
				offsets[i] = (ReadUInt16(cmap) << 16) | ReadUInt16(cmap);
			}

			CmapBuilder builder = new CmapBuilder();
			for (int i = 0; i < count; i++)
			{
				if (platforms[i] == macTable.PlatformId && encodings[i] == macTable.SpecificId)
					continue;
				Programs.CmapTable table = new Programs.CmapTable(cmap, offsets[i]);
				table.PlatformId = platforms[i];
				table.SpecificId = encodings[i];
				builder.AddCmap(table);
			}
			builder.AddCmap(macTable);

			MemoryStream stream = new MemoryStream();
			builder.Save(stream);
			return stream;
		}
	}
}
