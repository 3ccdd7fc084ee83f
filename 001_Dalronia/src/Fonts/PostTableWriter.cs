using System;
using System.Collections;
using System.IO;

namespace Dalronia.Fonts
{
	/// <summary>
	/// Fills the glyph names of a 'post' table and builds the 'cmap', 'name' and 'OS/2' tables a
	/// Type 42 font needs when it is written as a TrueType font.
	/// </summary>
	internal class PostTableWriter
	{
		private PostTableWriter()
		{
		}

		/// <summary>
		/// Gives the table a name for each of the count glyphs: the CFF font's charset names when a
		/// CFF font is given; otherwise a name the table already holds stays, and the others come
		/// from the Unicode value the cmap maps to the glyph (Adobe Glyph List name or "uniXXXX"),
		/// else "glyph" and the index. Glyph 0 is ".notdef".
		/// </summary>
		public static void FillGlyphNames(Programs.PostTable post, uint count, CffFontFile cffFile, Programs.CmapTable unicodeCmap)
		{
			string[] names = new string[count];
			if (cffFile != null)
			{
				string[] cffNames = FontTableBuilder.GetGlyphNames(cffFile);
				for (int i = 0; i < count && i < cffNames.Length; i++)
					names[i] = cffNames[i];
			}
			else
			{
				for (int i = 0; i < count && i < post.GlyphCount; i++)
				{
					string name = post.GetName(i);
					if (name != null && name.Length > 0 && !(i > 0 && name == ".notdef"))
						names[i] = name;
				}
				if (unicodeCmap != null)
				{
					int glyph = 0;
					int code = unicodeCmap.FirstKey(ref glyph);
					while (true)
					{
						if (glyph > 0 && glyph < count && names[glyph] == null)
							names[glyph] = AdobeGlyphList.GetName(code);
						int next = unicodeCmap.NextKey(code, ref glyph);
						if (next <= code)
							break;
						code = next;
					}
				}
			}

			post.Clear();
			for (int i = 0; i < count; i++)
			{
				if (i == 0)
					post.Add(".notdef");
				else if (names[i] != null)
					post.Add(names[i]);
				else
					post.Add("glyph" + i.ToString());
			}
		}

		private static string[] GetGlyphNames(Type42Font2 font)
		{
			int count = font.GlyphCount;
			string[] names = new string[count];
			for (int glyphIndex = 0; glyphIndex < count; glyphIndex++)
				names[glyphIndex] = font.GetGlyphName(glyphIndex);
			return names;
		}

		/// <summary>
		/// The 'cmap' table of a Type 42 font, from its glyph names.
		/// </summary>
		public static Stream BuildCmap(Type42Font2 font, ref int firstChar, ref int lastChar, UnicodeRangeTable unicodeRanges)
		{
			return FontTableBuilder.BuildCmapFromNames(GetGlyphNames(font), ref firstChar, ref lastChar, unicodeRanges);
		}

		/// <summary>
		/// Writes the family, subfamily (weight), full and PostScript names of the Type 42 font
		/// dictionary into the name table.
		/// </summary>
		public static void UpdateNameTable(NameTable table, Type42Font2 font)
		{
			FontTableBuilder.SetName(table, 1, font.FamilyName);
			FontTableBuilder.SetName(table, 2, font.Style);
			FontTableBuilder.SetName(table, 4, font.FullName);
			FontTableBuilder.SetName(table, 6, font.FontName);
		}

		/// <summary>
		/// The 'OS/2' table of a Type 42 font: widths and the box over all glyph bounds from its
		/// font program, weight and italic angle from FontInfo.
		/// </summary>
		public static Stream BuildOs2Table(Type42Font2 font, int firstChar, int lastChar, UnicodeRangeTable unicodeRanges)
		{
			int count = font.GlyphCount;
			int[] widths = new int[count];
			int[] fontBox = new int[4];
			int[] bounds = new int[4];
			bool first = true;
			for (int glyphIndex = 0; glyphIndex < count; glyphIndex++)
			{
				widths[glyphIndex] = font.GetGlyphAdvance(glyphIndex);
				if (font.GetGlyphBoundsByIndex(glyphIndex, bounds) < 0)
					continue;
				if (bounds[0] == bounds[2] && bounds[1] == bounds[3])
					continue;
				if (first)
				{
					Array.Copy(bounds, fontBox, 4);
					first = false;
				}
				else
				{
					fontBox[0] = Math.Min(fontBox[0], bounds[0]);
					fontBox[1] = Math.Min(fontBox[1], bounds[1]);
					fontBox[2] = Math.Max(fontBox[2], bounds[2]);
					fontBox[3] = Math.Max(fontBox[3], bounds[3]);
				}
			}

			double italicAngle = 0;
			DictionaryValue fontInfo = font[PostScriptKeywords.FontInfo] as DictionaryValue;
			if (fontInfo != null)
			{
				NumericBase angle = fontInfo[PostScriptKeywords.ItalicAngle] as NumericBase;
				if (angle != null)
					italicAngle = angle.AsDouble;
			}
			return FontTableBuilder.BuildOs2(widths, font.Style, italicAngle, firstChar, lastChar, unicodeRanges, fontBox);
		}
	}
}
