using System;
using System.IO;
using System.Text;

using Dalronia.Fonts;

namespace Dalronia.Pdf
{
	using StreamKind = Dalronia.PDF.ObjectKind;

	/// <summary>
	/// Writes the font object of a font resource (its object is begun by the resource's deferred
	/// write), with the font descriptor, the widths, the ToUnicode map and the embedded program.
	/// The font objects follow how PdfDocumentWriter shows text: Type 1 and TrueType faces one byte
	/// a character (simple fonts), every other face two-byte glyph numbers (a Type0 font over
	/// Identity-H whose CIDs are glyph indices).
	/// </summary>
	internal static class FontEmbedder
	{
		public static void Embed(Dalronia.Fonts.Font font, PdfWriter writer)
		{
			switch (font.Kind2)
			{
				case FontTableTag.Type1:
				case FontTableTag.TrueType:
					WriteSimpleFont(font, writer);
					break;
				default:
					WriteType0Font(font, writer);
					break;
			}
		}

		/// <summary>The font's PostScript name, with the subset tag when its glyphs are subset.</summary>
		private static string GetBaseFont(Dalronia.Fonts.Font font, PdfWriter writer)
		{
			string name = font.PostScriptName;
			if (font.IsBold)
				name = Dalronia.Fonts.Font.CreateSubsetPrefix(writer.DocumentWriter) + name;
			return name;
		}

		/// <summary>Font units to thousandths of the em: 1229 at 2048 units per em gives 600.</summary>
		private static int Scale(Dalronia.Fonts.Font font, double value)
		{
			return (int)(value * 1000 / font.UnitsPerEm);
		}

		#region Simple fonts

		/// <summary>
		/// Codes 32 to 255, each the character of that code (a TrueType face's in WinAnsiEncoding); its
		/// width is the width of the glyph the encoding gives the character.
		/// </summary>
		private static void WriteSimpleFont(Dalronia.Fonts.Font font, PdfWriter writer)
		{
			const int firstChar = 32;
			const int lastChar = 255;
			string baseFont = GetBaseFont(font, writer);

			writer.BeginObject();
			writer.CurrentDictionary.AddName("/Type", "/Font");
			writer.CurrentDictionary.AddName("/Subtype", font.Kind2 == FontTableTag.Type1 ? "/Type1" : "/TrueType");
			writer.CurrentDictionary.AddName("/BaseFont", "/" + baseFont);
			writer.CurrentDictionary.AddNumber("/FirstChar", (long)firstChar);
			writer.CurrentDictionary.AddNumber("/LastChar", (long)lastChar);

			writer.CurrentDictionary.BeginArray("/Widths");
			int maxWidth = 0;
			double totalWidth = 0;
			for (int code = firstChar; code <= lastChar; code++)
			{
				int width = Scale(font, font.Width(font.Encoding.GetCodeByUnicode(font.Kind2 == FontTableTag.TrueType
					? Dalronia.Drawing.Documents.PDF.FontTables.StandardCodes[code] : code)));
				maxWidth = Math.Max(maxWidth, width);
				totalWidth += width;
				writer.CurrentArray.AddNumber(width);
			}
			writer.CurrentArray.Close();

			// A TrueType face is reached through its Unicode cmap; a Type 1 face keeps its own encoding.
			if (font.Kind2 == FontTableTag.TrueType)
				writer.CurrentDictionary.AddName("/Encoding", "/WinAnsiEncoding");

			FontDescriptor descriptor = new FontDescriptor(font, baseFont, totalWidth / (lastChar - firstChar + 1), maxWidth, false);
			writer.GetReference(descriptor).OnWrite += FontDescriptor.Save;
			writer.CurrentDictionary.AddReference("/FontDescriptor", descriptor);

			writer.CurrentDictionary.Close();
			writer.EndObject();
		}

		#endregion

		#region Type0

		private static void WriteType0Font(Dalronia.Fonts.Font font, PdfWriter writer)
		{
			string baseFont = GetBaseFont(font, writer);
			bool compact = font.Kind2 == FontTableTag.Cff || font.Kind2 == FontTableTag.Embedded;

			writer.BeginObject();
			writer.CurrentDictionary.AddName("/Type", "/Font");
			writer.CurrentDictionary.AddName("/Subtype", "/Type0");
			writer.CurrentDictionary.AddName("/BaseFont", "/" + baseFont);
			writer.CurrentDictionary.AddName("/Encoding", "/Identity-H");

			writer.CurrentDictionary.BeginArray("/DescendantFonts");
			writer.CurrentArray.BeginDictionary();
			writer.CurrentDictionary.AddName("/Type", "/Font");
			writer.CurrentDictionary.AddName("/Subtype", compact ? "/CIDFontType0" : "/CIDFontType2");
			writer.CurrentDictionary.AddName("/BaseFont", "/" + baseFont);
			writer.CurrentDictionary.BeginDictionary("/CIDSystemInfo");
			writer.CurrentDictionary.AddString("/Registry", "Adobe");
			writer.CurrentDictionary.AddString("/Ordering", "Identity");
			writer.CurrentDictionary.AddNumber("/Supplement", 0L);
			writer.CurrentDictionary.Close();

			double averageWidth;
			int maxWidth;
			WriteWidths(font, writer, out averageWidth, out maxWidth);
			if (!compact)
				writer.CurrentDictionary.AddName("/CIDToGIDMap", "/Identity");

			FontDescriptor descriptor = new FontDescriptor(font, baseFont, averageWidth, maxWidth, true);
			writer.GetReference(descriptor).OnWrite += FontDescriptor.Save;
			writer.CurrentDictionary.AddReference("/FontDescriptor", descriptor);
			writer.CurrentDictionary.Close();
			writer.CurrentArray.Close();

			ToUnicode map = new ToUnicode(font);
			writer.GetReference(map).OnWrite += ToUnicode.Save;
			writer.CurrentDictionary.AddReference("/ToUnicode", map);

			writer.CurrentDictionary.Close();
			writer.EndObject();
		}

		/// <summary>
		/// /W and /DW of the CIDFont, one width a glyph. The most frequent width becomes /DW and
		/// is left out of /W; the others go in as "first [w1 w2 ...]" groups.
		/// </summary>
		private static void WriteWidths(Dalronia.Fonts.Font font, PdfWriter writer, out double averageWidth, out int maxWidth)
		{
			int count = font.Flags;
			int[] widths = new int[count];
			System.Collections.Generic.Dictionary<int, int> frequency = new System.Collections.Generic.Dictionary<int, int>();
			int defaultWidth = 0;
			int topCount = 0;
			averageWidth = 0;
			maxWidth = 0;
			for (int i = 0; i < count; i++)
			{
				int width = Scale(font, font.Width(i));
				widths[i] = width;
				maxWidth = Math.Max(maxWidth, width);
				averageWidth += width;
				int seen;
				frequency.TryGetValue(width, out seen);
				frequency[width] = ++seen;
				if (seen > topCount)
				{
					topCount = seen;
					defaultWidth = width;
				}
			}
			if (count != 0)
				averageWidth /= count;

			writer.CurrentDictionary.BeginArray("/W");
			bool open = false;
			for (int i = 0; i < count; i++)
			{
				if (widths[i] == defaultWidth)
				{
					if (open)
					{
						writer.CurrentArray.Close();
						open = false;
					}
					continue;
				}
				if (!open)
				{
					writer.CurrentArray.AddNumber(i);
					writer.CurrentArray.BeginArray();
					open = true;
				}
				writer.CurrentArray.AddNumber(widths[i]);
			}
			if (open)
				writer.CurrentArray.Close();
			writer.CurrentArray.Close();
			writer.CurrentDictionary.AddNumber("/DW", (long)defaultWidth);
		}

		#endregion

		#region Objects written later

		/// <summary>Writes a stream object from data: its dictionary holds /Length (a later object) and the filters.</summary>
		private static void WriteStreamObject(PdfWriter writer, Stream data, string[] entries)
		{
			writer.BeginObject();
			for (int i = 0; i + 1 < entries.Length; i += 2)
				writer.CurrentDictionary.AddName(entries[i], entries[i + 1]);
			object length = new object();
			writer.CurrentDictionary.AddReference("/Length", length);
			writer.DocumentWriter.ApplyFilters(StreamKind.File);
			writer.WriteFilterEntries();
			writer.CurrentDictionary.Close();
			long written = writer.WriteStream(data, false);
			writer.EndObject();
			writer.BeginIndirectObject(length);
			writer.WriteNumber(written);
			writer.EndObject();
		}

		private struct FontDescriptor
		{
			private readonly Dalronia.Fonts.Font font;
			private readonly string name;
			private readonly double averageWidth;
			private readonly int maxWidth;
			private readonly bool composite;

			public FontDescriptor(Dalronia.Fonts.Font font, string name, double averageWidth, int maxWidth, bool composite)
			{
				this.font = font;
				this.name = name;
				this.averageWidth = averageWidth;
				this.maxWidth = maxWidth;
				this.composite = composite;
			}

			public static void Save(PdfWriter writer, object state)
			{
				FontDescriptor descriptor = (FontDescriptor)state;
				Dalronia.Fonts.Font font = descriptor.font;
				writer.BeginObject();
				writer.CurrentDictionary.AddName("/Type", "/FontDescriptor");
				writer.CurrentDictionary.AddName("/FontName", "/" + descriptor.name);
				writer.CurrentDictionary.AddString("/FontFamily", font.FontFamily);
				writer.CurrentDictionary.AddNumber("/FontWeight", (long)font.Weight);
				// 4 (Symbolic) for a composite font, whose glyphs are reached by number; 32
				// (Nonsymbolic) for a simple font read through the standard Latin character set.
				writer.CurrentDictionary.AddNumber("/Flags", descriptor.composite ? 4L : 32L);
				System.Drawing.Rectangle box = font.BoundingBox;
				writer.CurrentDictionary.AddRectangle("/FontBBox", new BoundingBox(
					Scale(font, box.Left), Scale(font, box.Top), Scale(font, box.Right), Scale(font, box.Bottom)));
				writer.CurrentDictionary.AddNumber("/ItalicAngle", font.ItalicAngle);
				writer.CurrentDictionary.AddNumber("/Ascent", (long)Scale(font, font.Ascent2));
				writer.CurrentDictionary.AddNumber("/Descent", (long)Scale(font, font.Descent2));
				writer.CurrentDictionary.AddNumber("/CapHeight", (long)Scale(font, font.CapHeight));
				writer.CurrentDictionary.AddNumber("/XHeight", (long)Scale(font, font.XHeight));
				writer.CurrentDictionary.AddNumber("/StemV", 0L);
				writer.CurrentDictionary.AddNumber("/AvgWidth", descriptor.averageWidth);
				writer.CurrentDictionary.AddNumber("/MaxWidth", (long)descriptor.maxWidth);

				FontFile file = new FontFile(font);
				writer.GetReference(file).OnWrite += FontFile.Save;
				writer.CurrentDictionary.AddReference(FontFile.GetKey(font), file);

				writer.CurrentDictionary.Close();
				writer.EndObject();
			}
		}

		/// <summary>
		/// The font program as the font saves it: a Type 1 program under /FontFile, a TrueType one
		/// under /FontFile2, any other (CFF or OpenType data) under /FontFile3 /Subtype /OpenType.
		/// </summary>
		private struct FontFile
		{
			private readonly Dalronia.Fonts.Font font;

			public FontFile(Dalronia.Fonts.Font font)
			{
				this.font = font;
			}

			public static string GetKey(Dalronia.Fonts.Font font)
			{
				switch (font.Kind2)
				{
					case FontTableTag.Type1:
						return "/FontFile";
					case FontTableTag.TrueType:
					case FontTableTag.CidType2:
					case FontTableTag.Derived:
					case FontTableTag.Proxy:
						return "/FontFile2";
					default:
						return "/FontFile3";
				}
			}

			public static void Save(PdfWriter writer, object state)
			{
				Dalronia.Fonts.Font font = ((FontFile)state).font;
				MemoryStream program = new MemoryStream();
				font.Save(program, writer.DocumentWriter);
				program.Position = 0;

				string key = GetKey(font);
				if (key == "/FontFile3")
					WriteStreamObject(writer, program, new string[] { "/Subtype", "/OpenType" });
				else
				{
					// Length1 is the size of the program before the filters; a Type 1 program gives
					// the sizes of its three parts (clear text, eexec part, zeros and cleartomark).
					writer.BeginObject();
					if (key == "/FontFile")
					{
						long clear, encrypted, trailer;
						SplitType1(program.ToArray(), out clear, out encrypted, out trailer);
						writer.CurrentDictionary.AddNumber("/Length1", clear);
						writer.CurrentDictionary.AddNumber("/Length2", encrypted);
						writer.CurrentDictionary.AddNumber("/Length3", trailer);
					}
					else
						writer.CurrentDictionary.AddNumber("/Length1", program.Length);
					object length = new object();
					writer.CurrentDictionary.AddReference("/Length", length);
					writer.DocumentWriter.ApplyFilters(StreamKind.File);
					writer.WriteFilterEntries();
					writer.CurrentDictionary.Close();
					long written = writer.WriteStream(program, false);
					writer.EndObject();
					writer.BeginIndirectObject(length);
					writer.WriteNumber(written);
					writer.EndObject();
				}
			}
		}

		/// <summary>
		/// The three parts of a Type 1 program: the clear text up to and with "eexec" and the line
		/// end after it, the encrypted part, and the trailer (the zeros before "cleartomark" and
		/// what follows). Without "eexec" the whole program is clear text.
		/// </summary>
		private static void SplitType1(byte[] data, out long clear, out long encrypted, out long trailer)
		{
			string text = System.Text.Encoding.GetEncoding(28591).GetString(data);
			int start = text.IndexOf("eexec", StringComparison.Ordinal);
			if (start < 0)
			{
				clear = data.Length;
				encrypted = 0;
				trailer = 0;
				return;
			}
			start += 5;
			while (start < text.Length && (text[start] == '\r' || text[start] == '\n'))
				start++;
			int end = text.LastIndexOf("cleartomark", StringComparison.Ordinal);
			if (end < start)
				end = text.Length;
			else
				while (end > start && (text[end - 1] == '0' || char.IsWhiteSpace(text[end - 1])))
					end--;
			clear = start;
			encrypted = end - start;
			trailer = data.Length - end;
		}

		/// <summary>
		/// Maps each glyph number 1 .. glyph count - 1 to the character the encoding gives it (a
		/// glyph the encoding does not reach maps to 0).
		/// </summary>
		private struct ToUnicode
		{
			private readonly Dalronia.Fonts.Font font;

			public ToUnicode(Dalronia.Fonts.Font font)
			{
				this.font = font;
			}

			public static void Save(PdfWriter writer, object state)
			{
				Dalronia.Fonts.Font font = ((ToUnicode)state).font;
				int last = Math.Max(font.Flags - 1, 1);
				StringBuilder map = new StringBuilder();
				map.Append("/CIDInit /ProcSet findresource begin 12 dict begin begincmap /CIDSystemInfo <</Registry (Adobe) /Ordering (UCS) /Supplement 0>> def /CMapName /Adobe-Identity-UCS def /CMapType 2 def ");
				map.Append("1 begincodespacerange <0000> <" + last.ToString("X4") + "> endcodespacerange ");
				// A bfrange may not cross a high byte, so there is one range per 256 glyph numbers.
				for (int low = 1; low <= last; low = (low | 0xFF) + 1)
				{
					int high = Math.Min(low | 0xFF, last);
					map.Append("1 beginbfrange <" + low.ToString("X4") + "> <" + high.ToString("X4") + "> [");
					for (int glyph = low; glyph <= high; glyph++)
						map.Append("<" + (font.Encoding.GetUnicodeByCode(glyph) & 0xFFFF).ToString("X4") + "> ");
					map.Append("] endbfrange ");
				}
				map.Append("endcmap CMapName currentdict /CMap defineresource pop end end");

				WriteStreamObject(writer, new MemoryStream(System.Text.Encoding.ASCII.GetBytes(map.ToString())), new string[0]);
			}
		}

		#endregion
	}
}
