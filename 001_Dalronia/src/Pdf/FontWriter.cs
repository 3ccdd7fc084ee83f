namespace Dalronia.Pdf
{
	using System;
	using System.Collections;
	using System.IO;
	using System.Text;
	using Dalronia.Fonts;
	using IFontMetrics = Dalronia.Drawing.Fonts.IFontMetrics;

	/// <summary>
	/// Writes the font dictionaries of a TrueType or OpenType font file. The page content shows
	/// text in such a font as two-byte glyph codes (FontFile.GetGlyphWidth: the glyph's index in
	/// the subset when the font is subset, else its own index), so the font is a Type0 font with
	/// the Identity-H encoding (Identity-V for a vertical font) over a CIDFont whose CIDs are those
	/// glyph indexes, with the widths of the glyphs used and a ToUnicode CMap from the glyph codes
	/// back to the characters they show.
	/// </summary>
	internal class FontWriter
	{
		private FontWriter() { }

		/// <summary>
		/// A Type0 font over a CIDFontType2 (TrueType outlines, CIDToGIDMap Identity).
		/// </summary>
		public static Font WriteTrueType(Dalronia.Drawing.Document.PDF.PdfDocumentWriter writer, FontFile font, string name)
		{
			return Write(writer, font, name, "CIDFontType2");
		}

		/// <summary>
		/// A Type0 font over a CIDFontType0 (the CFF outlines of an OpenType font).
		/// </summary>
		public static Font WriteOpenType(Dalronia.Drawing.Document.PDF.PdfDocumentWriter writer, FontFile font, string name)
		{
			return Write(writer, font, name, "CIDFontType0");
		}

		private static Font Write(Dalronia.Drawing.Document.PDF.PdfDocumentWriter writer, FontFile font, string name, string subtype)
		{
			Document document = writer.Document;
			// The font program of this path is subset now; a later font of the same path keeps it.
			writer.fontPaths[font.Path] = name;

			IFontMetrics metrics = font.Metrics;
			SortedList widths = new SortedList();
			foreach (int glyph in font.GlyphIndexMap.Keys)
			{
				widths[font.GetGlyphWidth(glyph)] = (int)Math.Round(metrics[glyph].Width * 1000);
			}

			PdfDictionary descriptor = PdfFactory.CreateDictionary();
			descriptor["Type"] = PdfFactory.CreateName("FontDescriptor");
			descriptor["FontName"] = PdfFactory.CreateName(name);
			// Symbolic: the glyphs are addressed by index, not through a standard character set.
			int flags = 4;
			if (font.Style == Dalronia.Drawing.Fonts.FontStyle.Italic || font.Style == Dalronia.Drawing.Fonts.FontStyle.BoldItalic)
				flags |= 64;
			descriptor["Flags"] = PdfFactory.CreateInteger(flags);
			Dalronia.Core.Rectangle2 bounds = metrics.Bounds;
			descriptor["FontBBox"] = PdfFactory.CreateArray(false, new object[] {
				(int)Math.Round(bounds.Left * 1000), (int)Math.Round(bounds.Bottom * 1000),
				(int)Math.Round(bounds.Right * 1000), (int)Math.Round(bounds.Top * 1000) });
			descriptor["ItalicAngle"] = PdfFactory.CreateInteger(0);
			descriptor["Ascent"] = PdfFactory.CreateInteger((int)Math.Round(bounds.Top * 1000));
			descriptor["Descent"] = PdfFactory.CreateInteger((int)Math.Round(bounds.Bottom * 1000));
			descriptor["CapHeight"] = PdfFactory.CreateInteger((int)Math.Round(bounds.Top * 1000));
			descriptor["StemV"] = PdfFactory.CreateInteger(80);

			PdfDictionary systemInfo = PdfFactory.CreateDictionary();
			systemInfo["Registry"] = PdfFactory.CreateString("Adobe");
			systemInfo["Ordering"] = PdfFactory.CreateString("Identity");
			systemInfo["Supplement"] = PdfFactory.CreateInteger(0);

			PdfDictionary cidFont = PdfFactory.CreateDictionary();
			cidFont["Type"] = PdfFactory.CreateName("Font");
			cidFont["Subtype"] = PdfFactory.CreateName(subtype);
			cidFont["BaseFont"] = PdfFactory.CreateName(name);
			cidFont["CIDSystemInfo"] = systemInfo;
			cidFont["FontDescriptor"] = document.IndirectObjects.Add(descriptor);
			cidFont["DW"] = PdfFactory.CreateInteger((int)Math.Round(metrics[0].Width * 1000));
			cidFont["W"] = WidthArray(widths);
			if (subtype == "CIDFontType2")
				cidFont["CIDToGIDMap"] = PdfFactory.CreateName("Identity");

			PdfDictionary type0 = PdfFactory.CreateDictionary();
			type0["Type"] = PdfFactory.CreateName("Font");
			type0["Subtype"] = PdfFactory.CreateName("Type0");
			type0["BaseFont"] = PdfFactory.CreateName(name);
			// FontFile.IsFixedPitch marks a vertical font (the PostScript writer gives it WMode 1).
			type0["Encoding"] = PdfFactory.CreateName(font.IsFixedPitch ? "Identity-V" : "Identity-H");
			PdfArray descendants = PdfFactory.CreateArray();
			descendants.Add(document.IndirectObjects.Add(cidFont));
			type0["DescendantFonts"] = descendants;
			type0["ToUnicode"] = document.IndirectObjects.Add(ToUnicode(font));

			return new EmbeddedFont(document, type0, descriptor);
		}

		/// <summary>
		/// The W array: each run of consecutive codes as its first code and the array of their
		/// widths, e.g. [3 [500 600] 10 [250]].
		/// </summary>
		private static PdfArray WidthArray(SortedList widths)
		{
			PdfArray result = PdfFactory.CreateArray();
			PdfArray run = null;
			int last = -2;
			for (int i = 0; i < widths.Count; i++)
			{
				int code = (int)widths.GetKey(i);
				if (code != last + 1)
				{
					result.Add(PdfFactory.CreateInteger(code));
					run = PdfFactory.CreateArray();
					result.Add(run);
				}
				run.Add(PdfFactory.CreateInteger((int)widths.GetByIndex(i)));
				last = code;
			}
			return result;
		}

		/// <summary>
		/// The ToUnicode CMap: for every glyph the font maps back to characters
		/// (FontFile.ReverseGlyphMap: a character code, or a list of them for a ligature), its
		/// glyph code and the UTF-16BE text of those characters.
		/// </summary>
		private static PdfStream ToUnicode(FontFile font)
		{
			SortedList codes = new SortedList();
			foreach (DictionaryEntry entry in font.ReverseGlyphMap)
			{
				StringBuilder text = new StringBuilder();
				if (entry.Value is IList)
				{
					foreach (object character in (IList)entry.Value)
						AppendUtf16(text, Convert.ToInt32(character));
				}
				else
				{
					AppendUtf16(text, Convert.ToInt32(entry.Value));
				}
				if (text.Length > 0)
					codes[font.GetGlyphWidth((int)entry.Key)] = text.ToString();
			}

			StringBuilder cmap = new StringBuilder();
			cmap.Append("/CIDInit /ProcSet findresource begin\n12 dict begin\nbegincmap\n");
			cmap.Append("/CIDSystemInfo << /Registry (Adobe) /Ordering (UCS) /Supplement 0 >> def\n");
			cmap.Append("/CMapName /Adobe-Identity-UCS def\n/CMapType 2 def\n");
			cmap.Append("1 begincodespacerange\n<0000> <FFFF>\nendcodespacerange\n");
			// A bfchar block holds at most 100 mappings.
			for (int start = 0; start < codes.Count; start += 100)
			{
				int count = Math.Min(100, codes.Count - start);
				cmap.Append(count).Append(" beginbfchar\n");
				for (int i = start; i < start + count; i++)
				{
					cmap.Append('<').Append(((int)codes.GetKey(i)).ToString("X4")).Append("> <");
					cmap.Append(codes.GetByIndex(i)).Append(">\n");
				}
				cmap.Append("endbfchar\n");
			}
			cmap.Append("endcmap\nCMapName currentdict /CMap defineresource pop\nend\nend\n");

			PdfDictionary dictionary = PdfFactory.CreateDictionary();
			dictionary["Filter"] = PdfFactory.CreateName("FlateDecode");
			return PdfFactory.CreateStream(new MemoryStream(System.Text.Encoding.ASCII.GetBytes(cmap.ToString())), dictionary, true);
		}

		/// <summary>
		/// Appends the UTF-16BE code units of the character as hex digits; a character beyond the
		/// BMP gives its surrogate pair, a code that is no character nothing.
		/// </summary>
		private static void AppendUtf16(StringBuilder text, int character)
		{
			if (character <= 0 || character > 0x10FFFF || (character >= 0xD800 && character <= 0xDFFF))
				return;
			foreach (char unit in char.ConvertFromUtf32(character))
				text.Append(((int)unit).ToString("X4"));
		}
	}
}
