/*
 * Turns a Font into the PDF objects that describe it: a font dictionary, a font descriptor, an
 * optional embedded font program and a ToUnicode map. Composite fonts can also get an encoding
 * CMap and a CIDSet. WriteFont picks the simple or composite path from the font kind and the
 * writer options. Those paths write the main dictionary inline and register the other objects with
 * AddIndirect, attaching a static Save handler to each PDFIndirect's Writing event. Each Save
 * casts its data argument back to the object registered with AddIndirect and writes that object.
 * Stream objects point /Length at a fresh placeholder object whose number is written after the
 * stream, using the size WriteStream returns.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Drawing;

namespace Dalronia.Fonts
{
	class PdfFontWriter
	{
		/// <summary>
		/// Writes the entries shared by Type1 and simple TrueType dictionaries; both callers open
		/// the dictionary before this call and add /Subtype and close it afterwards. codeCount
		/// divides the summed widths to give the average; both callers pass 256, so the divisor
		/// stays 256 whatever code range is written.
		/// </summary>
		static void WriteSimpleFontEntries(Dalronia.PDF.PdfWriter writer, Font font, int codeCount)
		{
			writer.CurrentDictionary.AddName("/Type", "/Font");
			writer.CurrentDictionary.AddName("/Name", '/' +
				(font.Kind == FontKind.TrueType ? font.PostScriptName : font.FontName));
			writer.CurrentDictionary.AddName("/BaseFont", '/' + font.PostScriptName);

			// Finds the smallest and largest single-byte code over all glyphs; glyphs whose code
			// is 256 or more fall outside the range. For example, codes 32 through 126 give
			// /FirstChar 32 and /LastChar 126, so 95 widths follow.
			int firstChar = Int32.MaxValue;
			int lastChar = 0;
			for (int i = 0; i < font.GlyphCount; i++)
			{
				int code = font.Encoding.GetCode(i);
				if (code < 256)
				{
					firstChar = Math.Min(firstChar, code);
					lastChar = Math.Max(lastChar, code);
				}
			}
			// No glyph had a code below 256, so the range becomes 0..0 and a single width is
			// written.
			if (firstChar == Int32.MaxValue) firstChar = 0;
			writer.CurrentDictionary.Add("/FirstChar", firstChar);
			writer.CurrentDictionary.Add("/LastChar", lastChar);
			writer.CurrentDictionary.BeginArray("/Widths");
			int maxWidth = 0;
			double averageWidth = 0;
			for (int code = firstChar; code <= lastChar; code++)
			{
				// Widths are scaled to 1000 units per em with integer division, so 1229 units in a
				// 2048-unit em gives 600.
				int width = font.Width(font.Encoding.GetGlyph(code)) * 1000 / font.UnitsPerEm;
				maxWidth = Math.Max(maxWidth, width);
				averageWidth += width;
				writer.CurrentArray.Add(width);
			}
			averageWidth /= codeCount;
			writer.CurrentArray.Close();

			// The descriptor and ToUnicode objects are written later by their Save handlers; only
			// references to them are added here.
			FontDescriptor descriptor = new FontDescriptor(font, averageWidth, maxWidth);
			PDF.PDFIndirect rr = writer.AddIndirect(descriptor);
			rr.Writing += new PDF.ObjectWriteHandler(FontDescriptor.Save);
			writer.CurrentDictionary.AddReference("/FontDescriptor", descriptor);

			ToUnicode toU = new ToUnicode(font);
			PDF.PDFIndirect rt = writer.AddIndirect(toU);
			rt.Writing += new PDF.ObjectWriteHandler(ToUnicode.Save);
			writer.CurrentDictionary.AddReference("/ToUnicode", toU);
		}

		/// <summary>
		/// Type1 and Type1C fonts share this dictionary; /Subtype goes in after the shared entries
		/// and before the dictionary is closed.
		/// </summary>
		static void WriteType1Font(Font font, Dalronia.PDF.PdfWriter writer)
		{
			writer.OpenDictionary();
			WriteSimpleFontEntries(writer, font, 256);
			writer.CurrentDictionary.AddName("/Subtype", "/Type1");
			writer.CurrentDictionary.Close();
			writer.EndObject();
		}

		/// <summary>
		/// Simple TrueType dictionary with a fixed /Encoding name; ToUnicode.Save writes its 00..FF
		/// identity map for this same case.
		/// </summary>
		static void WriteTrueTypeFont(Font font, Dalronia.PDF.PdfWriter writer)
		{
			writer.OpenDictionary();
			WriteSimpleFontEntries(writer, font, 256);
			writer.CurrentDictionary.AddName("/Subtype", "/TrueType");
			writer.CurrentDictionary.AddName("/Encoding", "/WinAnsiEncoding");
			writer.CurrentDictionary.Close();
			writer.EndObject();
		}

		/// <summary>
		/// Writes the /W array and the /DW default width into the current descendant dictionary,
		/// and returns the average and maximum width for the descriptor. Glyph indexes serve
		/// directly as CIDs, in line with the /CIDToGIDMap /Identity the caller adds.
		/// </summary>
		static void WriteCidWidths(Font font, Dalronia.PDF.PdfWriter writer, out double averageWidth, out int maxWidth)
		{
			averageWidth = 0;
			maxWidth = 0;

			int defaultWidth = 0;
			int bestCount = 0;

			int glyphCount = font.GlyphCount;
			Dictionary<int, int> widthCounts = new Dictionary<int, int>();
			List<int> widths = new List<int>();

			// defaultWidth becomes the width whose count first reaches the highest total; on a
			// tie, the width that got there earlier keeps it.
			for (int i = 0; i < glyphCount; i++)
			{
				int width = 1000 * font.Width(i) / font.UnitsPerEm;
				widths.Add(width);
				maxWidth = Math.Max(maxWidth, width);
				averageWidth += width;

				int c = 0;
				widthCounts.TryGetValue(width, out c);
				c++;
				widthCounts[width] = c;
				if (c > bestCount)
				{
					bestCount = c;
					defaultWidth = width;
				}
			}

			// Keeps a font with no glyphs from dividing by zero; the average then stays 0.
			if (glyphCount != 0) averageWidth /= glyphCount;

			// Each glyph falls into one of three cases. A glyph at the default width is skipped,
			// since /DW covers it. A run of at least three equal widths is written as "first last
			// width". Anything else is appended to an open "first [w ...]" list. For widths
			// 600,600,600,600,500,500,500 the default is 600, giving /W [4 6 500] and /DW 600.
			writer.CurrentDictionary.BeginArray("/W");
			bool listOpen = false;
			for (int i = 0; i < glyphCount; i++)
			{
				if (widths[i] == defaultWidth)
				{
					// Closing the list here means the next non-default glyph starts a new list
					// with its own starting index.
					if (listOpen)
					{
						writer.CurrentArray.Close();
						listOpen = false;
					}
				}
				else if (i < glyphCount - 2 &&
					widths[i + 1] == widths[i] && widths[i + 2] == widths[i])
				{
					if (listOpen)
					{
						writer.CurrentArray.Close();
						listOpen = false;
					}
					writer.CurrentArray.Add(i);
					// Advances i to the last glyph of the run; the outer loop's increment then
					// moves past it.
					for (; i + 1 < widths.Count && widths[i + 1] == widths[i]; i++) ;
					writer.CurrentArray.Add(i);
					writer.CurrentArray.Add(widths[i]);
				}
				else
				{
					// A list stays open only while consecutive glyphs go into it, because the list
					// records just its starting index.
					if (!listOpen)
					{
						listOpen = true;
						writer.CurrentArray.Add(i);
						writer.CurrentArray.BeginArray();
					}
					writer.CurrentArray.Add(widths[i]);
				}
			}
			// Closes an inner list left open by the final glyph, then the /W array itself.
			if (listOpen) writer.CurrentArray.Close();
			writer.CurrentArray.Close();
			writer.CurrentDictionary.Add("/DW", defaultWidth);
		}
		
		/// <summary>
		/// Writes a Type0 font whose single descendant is a CIDFontType0 or CIDFontType2
		/// dictionary. Codes are two-byte glyph indexes, named either by the predefined Identity-H
		/// name or by an embedded identity CMap.
		/// </summary>
		static void WriteCompositeFont(Font font, Dalronia.PDF.PdfWriter writer)
		{
			writer.OpenDictionary();

			writer.CurrentDictionary.AddName("/Type", "/Font");
			writer.CurrentDictionary.AddName("/Subtype", "/Type0");
			// The CMap is embedded only when fonts are embedded and EmbedEncodingCMap is also set;
			// otherwise the predefined name is written.
			if (writer.Options.EmbedFonts && writer.Options.EmbedEncodingCMap)
			{
				IdentityCMapWriter cmap = new IdentityCMapWriter(font);
				PDF.PDFIndirect cmapIndirect = writer.AddIndirect(cmap);
				cmapIndirect.Writing += new PDF.ObjectWriteHandler(IdentityCMapWriter.Save);
				writer.CurrentDictionary.AddReference("/Encoding", cmap);
			}
			else
			{
				writer.CurrentDictionary.AddName("/Encoding", "/Identity-H");
			}
			writer.CurrentDictionary.AddName("/BaseFont", '/' + font.PostScriptName);

			writer.CurrentDictionary.BeginArray("/DescendantFonts");
			writer.CurrentArray.BeginDictionary();
			writer.CurrentDictionary.AddName("/Type", "/Font");
			// Every kind reaching here other than CIDFontType0, including TrueType and OpenType,
			// is written as CIDFontType2.
			string type = "/CIDFontType2";
			if (font.Kind == FontKind.CIDFontType0)
				type = "/CIDFontType0";
			writer.CurrentDictionary.AddName("/Subtype", type);
			writer.CurrentDictionary.AddName("/BaseFont", '/' + font.PostScriptName);

			writer.CurrentDictionary.BeginDictionary("/CIDSystemInfo");
			writer.CurrentDictionary.AddString("/Registry", "Adobe");
			writer.CurrentDictionary.AddString("/Ordering", "Identity");
			writer.CurrentDictionary.Add("/Supplement", 0);
			writer.CurrentDictionary.Close();
			double averageWidth;
			int maxWidth;
			WriteCidWidths(font, writer, out averageWidth, out maxWidth);
			writer.CurrentDictionary.AddName("/CIDToGIDMap", "/Identity");

			FontDescriptor descriptor = new FontDescriptor(font, averageWidth, maxWidth);
			PDF.PDFIndirect descriptorIndirect = writer.AddIndirect(descriptor);
			descriptorIndirect.Writing += new PDF.ObjectWriteHandler(FontDescriptor.Save);
			writer.CurrentDictionary.AddReference("/FontDescriptor", descriptor);

			// Closing the descendant dictionary and the /DescendantFonts array first puts the
			// /ToUnicode reference below into the Type0 dictionary.
			writer.CurrentDictionary.Close();
			writer.CurrentArray.Close();

			ToUnicode toU = new ToUnicode(font);
			PDF.PDFIndirect rt = writer.AddIndirect(toU);
			rt.Writing += new PDF.ObjectWriteHandler(ToUnicode.Save);
			writer.CurrentDictionary.AddReference("/ToUnicode", toU);

			writer.CurrentDictionary.Close();
			writer.EndObject();
		}

		/// <summary>
		/// Entry point: writes the dictionary for one font as the writer's current object. Kinds
		/// not listed in the switch write nothing.
		/// </summary>
		public static void WriteFont(Font font, Dalronia.PDF.PdfWriter writer)
		{
			// A slanted font is written as its parent font.
			if (font is SlantedFont)
				font = ((SlantedFont)font).Parent;

			switch (font.Kind)
			{
				case FontKind.Type1:
				case FontKind.Type1C:
					WriteType1Font(font, writer);
					break;
				case FontKind.TrueType:
					// With SimpleTrueType set, TrueType is written as a one-byte simple font;
					// otherwise it takes the composite path like the CID and OpenType kinds.
					if (writer.Options.SimpleTrueType)
						WriteTrueTypeFont(font, writer);
					else
						WriteCompositeFont(font, writer);
					break;
				case FontKind.CIDFontType2:
				case FontKind.OpenType:
				case FontKind.CIDFontType0:
					WriteCompositeFont(font, writer);
					break;
			}
		}

		// Embedded font
		struct FontFile
		{
			readonly Font font;

			public FontFile(Font font)
			{
				this.font = font;
			}

			/// <summary>
			/// Writes the font program stream. The font is first saved into memory, subset by
			/// writer.FontSubset, so its size is known for /Length1; OpenType fonts are saved
			/// through their reader's FontFile.
			/// </summary>
			public static void Save(Dalronia.PDF.PdfWriter writer, object data)
			{
				FontFile ff = (FontFile)data;
				Font font = ff.font;

				writer.OpenDictionary();
				Stream ms = new MemoryStream();
				if (font.Kind == FontKind.OpenType)
					((OpenTypeFontReader)font).FontFile.Save(ms, writer.FontSubset);
				else
					font.Save(ms, writer.FontSubset);

				// Type1 adds the Type1Font's Length1 to Length3 values. Type1C and the CID kinds
				// add a /Subtype. TrueType and OpenType give the whole saved length.
				if (font.Kind == FontKind.Type1)
				{
					Type1Font type1 = (Type1Font)font;
					writer.CurrentDictionary.Add("/Length1", type1.Length1);
					writer.CurrentDictionary.Add("/Length2", type1.Length2);
					writer.CurrentDictionary.Add("/Length3", type1.Length3);
				}
				else if (font.Kind == FontKind.Type1C)
				{
					writer.CurrentDictionary.AddName("/Subtype", "/Type1C");
				}
				else if (font.Kind == FontKind.OpenType ||
					font.Kind == FontKind.TrueType)
				{
					writer.CurrentDictionary.Add("/Length1", ms.Length);
				}
				else if (font.Kind == FontKind.CIDFontType2 ||
					font.Kind == FontKind.CIDFontType0)
				{
					writer.CurrentDictionary.Add("/Length1", ms.Length);
					writer.CurrentDictionary.AddName("/Subtype", "/OpenType");
				}

				// l is a placeholder: /Length refers to it, and its number is written as a
				// separate object after the stream, once WriteStream has returned the size.
				object l = new object();
				ms.Seek(0, SeekOrigin.Begin);
				writer.CurrentDictionary.AddReference("/Length", l);
				writer.SetStreamKind(PDF.ObjectKind.File);
				writer.WriteFilter();
				writer.CurrentDictionary.Close();
				long le = writer.WriteStream(ms, false, true);
				writer.EndObject();
				writer.BeginObject(l);
				writer.WriteNumber(le);
				writer.Output.Append('\r');
				writer.EndObject();
			}
		}

		struct FontDescriptor
		{
			readonly Font font;
			readonly double averageWidth;
			readonly int maxWidth;

			public FontDescriptor(Font font, double averageWidth, int maxWidth)
			{
				this.font = font;
				this.averageWidth = averageWidth;
				this.maxWidth = maxWidth;
			}

			/// <summary>
			/// Writes the FontDescriptor dictionary and, for CID-keyed output, a separate CIDSet
			/// stream object after it. Metrics are scaled to 1000 units per em with integer
			/// arithmetic, as the widths are.
			/// </summary>
			public static void Save(Dalronia.PDF.PdfWriter writer, object data)
			{
				FontDescriptor descriptor = (FontDescriptor)data;
				Font font = descriptor.font;

				writer.OpenDictionary();
				writer.CurrentDictionary.AddName("/Type", "/FontDescriptor");
				writer.CurrentDictionary.AddName("/FontName", '/' + font.PostScriptName);
				writer.CurrentDictionary.AddString("/FontFamily", font.FontFamily);
				writer.CurrentDictionary.AddName("/FontStretch", '/' + FontStretch.ToString(font.Stretch));
				writer.CurrentDictionary.Add("/FontWeight", font.Weight);
				writer.CurrentDictionary.Add("/Flags", 4);
				writer.CurrentDictionary.AddRectangle("/FontBBox", new Rectangle(
					font.FontBBox.X * 1000 / font.UnitsPerEm,
					font.FontBBox.Y * 1000 / font.UnitsPerEm,
					font.FontBBox.Width * 1000 / font.UnitsPerEm,
					font.FontBBox.Height * 1000 / font.UnitsPerEm));
				writer.CurrentDictionary.Add("/ItalicAngle", font.ItalicAngle);
				writer.CurrentDictionary.Add("/Ascent", font.Ascent * 1000 / font.UnitsPerEm);
				writer.CurrentDictionary.Add("/Descent", font.Descent * 1000 / font.UnitsPerEm);
				writer.CurrentDictionary.Add("/CapHeight", font.CapHeight * 1000 / font.UnitsPerEm);
				writer.CurrentDictionary.Add("/XHeight", font.XHeight * 1000 / font.UnitsPerEm);

				// Fonts without IGlyphMetrics get /StemV 0 and no /StemH.
				IGlyphMetrics metrics = font as IGlyphMetrics;
				if (metrics != null)
				{
					writer.CurrentDictionary.Add("/StemV", metrics.StemV);
					writer.CurrentDictionary.Add("/StemH", metrics.StemH);
				}
				else
				{
					writer.CurrentDictionary.Add("/StemV", 0);
				}

				MemoryStream cidSet = null;
				bool writeCidSet = false;
				Type1Font type1 = font as Type1Font;
				if (type1 != null)
				{
					// Builds /CharSet by prefixing each glyph name with '/', e.g. "/A/B/space",
					// leaving out .notdef.
					string charSet = "";
					foreach (string name in type1.GlyphNames)
					{
						if (name != ".notdef")
							charSet = charSet + "/" + name;
					}
					writer.CurrentDictionary.AddString("/CharSet", charSet);
				}
				else if (font.Kind != FontKind.Type1C)
				{
					// A CIDSet is written for every kind other than Type1 and Type1C, except
					// TrueType when it is written as a simple font.
					if (font.Kind != FontKind.TrueType || !writer.Options.SimpleTrueType)
					{
						writeCidSet = true;
						cidSet = new MemoryStream();
						// Sets one bit per glyph, high bit first. For 10 glyphs this gives one
						// full byte 0xFF, then restBits is 2 and 255 << 6 cast to byte gives 0xC0.
						byte[] fullBytes = new byte[font.GlyphCount / 8];
						for (int i = 0; i < font.GlyphCount / 8; i++)
							fullBytes[i] = 255;
						cidSet.Write(fullBytes, 0, fullBytes.Length);
						byte restBits = (byte)(font.GlyphCount % 8);
						if (restBits != 0)
							cidSet.WriteByte((byte)(255 << (8 - restBits)));
						cidSet.Seek(0, SeekOrigin.Begin);
						// The MemoryStream itself is the reference target; the same object is
						// passed to BeginObject below when the stream is written.
						writer.CurrentDictionary.AddReference("/CIDSet", cidSet);
					}
				}

				writer.CurrentDictionary.Add("/AvgWidth", descriptor.averageWidth);
				writer.CurrentDictionary.Add("/MaxWidth", descriptor.maxWidth);

				// Type1 uses /FontFile, TrueType and OpenType use /FontFile2, and Type1C and the
				// CID kinds fall through to /FontFile3, the same kinds that get a /Subtype in
				// FontFile.Save.
				string fileKey = "/FontFile3";
				switch (font.Kind)
				{
					case FontKind.Type1:
						fileKey = "/FontFile";
						break;
					case FontKind.OpenType:
					case FontKind.TrueType:
						fileKey = "/FontFile2";
						break;
				}

				if (writer.Options.EmbedFonts)
				{
					FontFile file = new FontFile(font);
					PDF.PDFIndirect fileIndirect = writer.AddIndirect(file);
					fileIndirect.Writing += new PDF.ObjectWriteHandler(FontFile.Save);
					writer.CurrentDictionary.AddReference(fileKey, file);
				}
				writer.CurrentDictionary.Close();
				writer.EndObject();

				// The CIDSet stream object is begun only after EndObject has finished the
				// descriptor.
				if (writeCidSet)
				{
					writer.BeginObject(cidSet);
					writer.OpenDictionary();
					object length = new object();
					writer.CurrentDictionary.AddReference("/Length", length);
					writer.SetStreamKind(PDF.ObjectKind.File);
					writer.WriteFilter();
					writer.CurrentDictionary.Close();
					long size = writer.WriteStream(cidSet, false, true);
					writer.EndObject();
					writer.BeginObject(length);
					writer.WriteNumber(size);
					writer.Output.Append('\r');
					writer.EndObject();
				}
			}
		}

		/// <summary>
		/// Builds an embedded CMap stream that maps each two-byte code to the CID of the same
		/// value; only WriteCompositeFont registers it.
		/// </summary>
		class IdentityCMapWriter
		{
			Font font;

			public IdentityCMapWriter(Font font)
			{
				this.font = font;
			}

			public static void Save(Dalronia.PDF.PdfWriter writer, object data)
			{
				Font font = ((IdentityCMapWriter)data).font;

				Stream o = new MemoryStream();
				StreamWriter w = new StreamWriter(o);

				w.WriteLine("%!PS-Adobe-3.0 Resource-CMap");
				w.WriteLine("%%DocumentNeededResources: ProcSet (CIDInit)");
				w.WriteLine("%%IncludeResource: ProcSet (CIDInit)");
				w.WriteLine("%%BeginResource: CMap (TempCMap)");
				w.WriteLine("%%Title: (TempCMap Adobe Identity 0)");
				w.WriteLine("%%Version: 1");
				w.WriteLine("%%EndComments");
				w.WriteLine();
				w.WriteLine("/CIDInit /ProcSet findresource begin");
				w.WriteLine("12 dict begin");
				w.WriteLine("begincmap");
				w.WriteLine("/CIDSystemInfo 3 dict dup begin");
				w.WriteLine("/Registry (Adobe) def");
				w.WriteLine("/Ordering (Identity) def");
				w.WriteLine("/Supplement 0 def");
				w.WriteLine("end def");
				w.WriteLine("/CMapName /TempCMap def");
				w.WriteLine("/CMapVersion 1 def");
				w.WriteLine("/CMapType 0 def");
				w.WriteLine("/UIDOffset 0 def");
				w.WriteLine("/WMode 0 def");
				w.WriteLine("1 begincodespacerange");
				// The code space and the CID range both run from 0 to GlyphCount - 1 in four hex
				// digits, starting at CID 0; for 300 glyphs that is <0000> <012B>.
				w.WriteLine("<0000> <" + ((font.GlyphCount - 1).ToString("X4")) + ">");
				w.WriteLine("endcodespacerange");
				w.WriteLine("1 begincidrange");
				w.WriteLine("<0000> <" + ((font.GlyphCount - 1).ToString("X4")) + "> 0");
				w.WriteLine("endcidrange");
				w.WriteLine("endcmap CMapName currentdict /CMap defineresource pop");
				w.WriteLine("end");
				w.WriteLine("end");
				w.WriteLine("%%EndResource");
				w.WriteLine("%%EOF");
				w.Flush();
				o.Seek(0, SeekOrigin.Begin);

				writer.OpenDictionary();
				writer.SetStreamKind(PDF.ObjectKind.File);
				writer.WriteFilter();
				writer.CurrentDictionary.AddName("/Type", "/CMap");
				writer.CurrentDictionary.AddName("/CMapName", "/TempCMap");

				writer.CurrentDictionary.BeginDictionary("/CIDSystemInfo");
				writer.CurrentDictionary.AddString("/Registry", "Adobe");
				writer.CurrentDictionary.AddString("/Ordering", "Identity");
				writer.CurrentDictionary.Add("/Supplement", 0);
				writer.CurrentDictionary.Close();

				writer.CurrentDictionary.Add("/WMode", 0);
				// The same deferred /Length placeholder as in the font file stream.
				object length = new object();
				writer.CurrentDictionary.AddReference("/Length", length);
				writer.CurrentDictionary.Close();
				long size = writer.WriteStream(o, false, true);
				writer.EndObject();
				writer.BeginObject(length);
				writer.WriteNumber(size);
				writer.EndObject();
			}
		}

		/// <summary>
		/// Writes the ToUnicode CMap stream that maps the codes used in text back to Unicode
		/// values.
		/// </summary>
		struct ToUnicode
		{
			readonly Font font;

			public ToUnicode(Font font)
			{
				this.font = font;
			}

			public static void Save(Dalronia.PDF.PdfWriter writer, object data)
			{
				ToUnicode ff = (ToUnicode)data;
				Font font = ff.font;

				MemoryStream ms = new MemoryStream();
				StreamWriter sw = new StreamWriter(ms);

				sw.Write(
					"/CIDInit /ProcSet findresource begin" + '\n' +
					"12 dict begin" + '\n' +
					"begincmap" + '\n' +
					"/CIDSystemInfo" + '\n' +
					"<</Registry (Adobe)" + '\n' +
					"/Ordering (Identity)" + '\n' +
					"/Supplement 0" + '\n' +
					">> def" + '\n' +
					"/CMapName /Temp def" + '\n' +
					"/CMapType 2 def " + '\n'
				);

				// Simple TrueType codes are single bytes, each mapped to the Unicode value equal
				// to the code, 00 through FF.
				if (writer.Options.SimpleTrueType && font.Kind == FontKind.TrueType)
				{
					sw.Write("1 begincodespacerange " + '\n');
					sw.Write("<0000> <00FF> " + '\n');
					sw.Write("endcodespacerange " + '\n');

					sw.Write("1 beginbfrange" + '\n');
					sw.Write("<0000> <00FF> " + "<0000>" + '\n');
					sw.Write("endbfrange " + '\n');
				}
				else
				{
					// For composite fonts the code is the glyph index. A single bfrange starting
					// at 0001 lists one Unicode value per glyph, so glyph 0 gets no mapping. Each
					// value is written as four hex digits.
					int count = font.Encoding.GlyphCount;
					List<int> unicodes = font.Encoding.Unicodes;
					sw.Write("1 begincodespacerange " + '\n');
					sw.Write("<0000> <" + (count - 1).ToString("X4") + "> " + '\n');
					sw.Write("endcodespacerange " + '\n');
					sw.Write("1 beginbfrange" + '\n' + "<0001> <" + (count - 1).ToString("X4") + "> [");
					for (int j = 1; j < count; j++)
					{
						int unicode = unicodes[j];
						// Values 173 and 8208 are written as '-' (002D).
						if (unicode == 173 || unicode == 8208) unicode = '-';
						sw.Write("<" + unicode.ToString("X4") + "> ");
					}

					sw.Write("]" + '\n' + "endbfrange " + '\n');
				}
				sw.Write(
					"endcmap" + '\n' +
					"CMapName currentdict /CMap defineresource pop" + '\n' +
					"end" + '\n' +
					"end "
				);
				sw.Flush();
				ms.Seek(0, SeekOrigin.Begin);
				// g is the deferred /Length placeholder, written after the stream once its size is
				// known.
				object g = new object();

				writer.OpenDictionary();
				writer.SetStreamKind(PDF.ObjectKind.Content);
				writer.WriteFilter();
				writer.CurrentDictionary.AddReference("/Length", g);
				writer.CurrentDictionary.Close();
				long l = writer.WriteStream(ms, false, true);
				writer.EndObject();
				writer.BeginObject(g);
				writer.WriteNumber(l);
				writer.Output.Append('\r');
				writer.EndObject();
			}
		}
	}
}
