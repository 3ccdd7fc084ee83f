/*
 * Writes the PDF font objects for a Font. Write picks either a simple /Type1 font dictionary or a
 * composite /Type0 font with one CID descendant. Descriptors, ToUnicode maps, CMaps and font
 * programs are not written inline. Each is wrapped in a nested struct, registered with
 * CreateIndirect, and given a static Save handler on the indirect's Writing event;
 * FontDescriptor.Save registers the font program the same way. Every stream gets its /Length as a
 * reference to a fresh key object, and the number is written as a separate object once WriteStream
 * has returned it. All builders work through the writer's CurrentDictionary/CurrentArray, so each
 * Begin must be matched by a Close in the same order.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Text;
using System.IO.Compression;
using System.Security.Cryptography;
using Dalronia.PDF;

namespace Dalronia.Fonts {
    /// <summary>
    /// Holds no instance state. Per-font data travels only in the nested structs, which are passed
    /// as indirect-object state and cast back inside their Save handlers.
    /// </summary>
    internal class FontWriter {

        /// <summary>
        /// Fills the already open font dictionary with the entries shared by simple fonts. The
        /// caller opens the object and adds /Subtype afterwards. glyphCount is only the divisor for
        /// the average width passed to the descriptor.
        /// </summary>
        static void WriteSimpleFont(PdfWriter writer, Font font, int glyphCount)
        {
            writer.CurrentDictionary.AddName("/Type", "/Font");
            writer.CurrentDictionary.AddName("/Name", "/" + font.FontName);
            writer.CurrentDictionary.AddName("/BaseFont", "/" + font.PostScriptName);

            // FirstChar and LastChar are the smallest and largest Unicode values the encoding
            // gives for glyph indices 0 to GlyphCount-1. With no glyphs, firstChar stays
            // int.MaxValue and is reset to 0, so both become 0.
            int firstChar = int.MaxValue;
            int lastChar = 0;
            for (int i = 0; i < font.GlyphCount; i++)
            {
                int code = font.Encoding.GetUnicode(i);
                firstChar = Math.Min(firstChar, code);
                lastChar = Math.Max(lastChar, code);
            }
            if (firstChar == int.MaxValue)
                firstChar=0;
            writer.CurrentDictionary.AddNumber("/FirstChar", firstChar);
            writer.CurrentDictionary.AddNumber("/LastChar", lastChar);

            writer.CurrentDictionary.BeginArray("/Widths");
            int maxWidth = 0;
            double totalWidth = 0;
            // One width goes out for every code from FirstChar to LastChar, including codes no
            // glyph maps to; GetGlyph turns each code back into a glyph. Widths are written as
            // font.Width returns them, without the 1000/UnitsPerEm scaling used in WriteWidths.
            for (int i = firstChar; i <= lastChar; i++)
            {
                int w = font.Width(font.Encoding.GetGlyph(i));
                maxWidth = Math.Max(maxWidth, w);
                totalWidth += w;
                writer.CurrentArray.AddNumber(w);
            }
            // The sum is divided by the caller's glyphCount, not by the number of entries written.
            // For example, widths summing to 128000 with glyphCount 256 give an average of 500.
            totalWidth /= glyphCount;
            writer.CurrentArray.Close();

            // The descriptor is only registered here. FontDescriptor.Save is attached to the
            // Writing event, and the same fd value is passed to CreateIndirect and AddReference.
            var fd = new FontDescriptor(font, totalWidth, maxWidth);
            PDFIndirect ind = writer.CreateIndirect(fd);
            ind.Writing += FontDescriptor.Save;
            writer.CurrentDictionary.AddReference("/FontDescriptor", fd);

            // /ToUnicode is added only when fonts are embedded.
            if (writer.Options.EmbedFonts)
            {
                ToUnicode fu = new ToUnicode(font);
                ind = writer.CreateIndirect(fu);
                ind.Writing += ToUnicode.Save;
                writer.CurrentDictionary.AddReference("/ToUnicode", fu);
            }
        }

        /// <summary>
        /// Opens the font object, lets WriteSimpleFont fill it, then adds /Subtype /Type1 before
        /// closing the dictionary and ending the object.
        /// </summary>
        static void WriteType1Font(Font font, PdfWriter writer)
        {
            writer.BeginObject();
            // For TrueTypeFont instances the average width is taken over the real glyph count.
            // Every other font divides by a fixed 256.
            if (font is TrueTypeFont)
            {
                WriteSimpleFont(writer, font, font.GlyphCount);
            }
            else
            {
                WriteSimpleFont(writer, font, 256);
            }
            writer.CurrentDictionary.AddName("/Subtype", "/Type1");
            writer.CurrentDictionary.Close();
            writer.EndObject();
        }

        #region Type0
        /// <summary>
        /// Writes the /W array and /DW for a CID font and returns the average and largest width.
        /// Widths are indexed by glyph number, since the descendant uses an identity CID-to-glyph
        /// map.
        /// </summary>
        static void WriteWidths(Font font, PdfWriter writer, out double averageWidth, out int maxWidth) {
            averageWidth = 0;
            maxWidth = 0;
            int i;
            int wmin = 0;
            int cml = 0;
            int chars = font.GlyphCount;

            writer.CurrentDictionary.BeginArray("/W");
            Dictionary<int, int> wfreq = new Dictionary<int, int>();
            List<int> wd = new List<int>();
            for (i = 0; i < chars; ++i) {
                // Scales design units to the 1000-unit text space with integer division. For
                // example, width 1024 with UnitsPerEm 2048 gives 500.
                int w = 1000 * font.Width(i) / font.UnitsPerEm;
                wd.Add(w);
                maxWidth = Math.Max(maxWidth, w);
                averageWidth = averageWidth + w;
                // Counts each width's frequency; wmin ends up as the most frequent width. On a
                // tie, the width that first reaches the highest count wins, because the test is
                // strictly greater.
                int c = 0;
                wfreq.TryGetValue(w, out c);
                ++c;
                wfreq[w] = c;
                if (c > cml) {
                    cml = c;
                    wmin = w;
                }
            }
            // With no glyphs the average stays 0 and no division happens.
            if (chars != 0)
                averageWidth = averageWidth / chars;

            // Widths equal to wmin are left out of /W, because /DW covers them. Example: widths
            // 500,600,600,600,700,500 give wmin 600 and the output /W [0 [500] 4 [700 500]] /DW
            // 600.
            i = 0;
            bool list = false;
            if (chars > 0) {
                for (; i < chars; ++i) {
                    int w = wd[i];
                    if (w == wmin) {
                        if (list) {
                            writer.CurrentArray.Close();
                            list = false;
                        }
                        continue;
                    }
                    // Three or more equal neighbours that differ from wmin go out as "first last
                    // width". The i < chars - 2 check keeps i + 2 within the list.
                    if (i < chars - 2 && wd[i + 1] == w && wd[i + 2] == w) {
                        if (list) {
                            writer.CurrentArray.Close();
                            list = false;
                        }
                        writer.CurrentArray.AddNumber(i);
                        // Extends the run to its last equal width, so the loop's ++i resumes just
                        // after it.
                        while (i + 1 < wd.Count && wd[i + 1] == w)
                            ++i;
                        writer.CurrentArray.AddNumber(i);
                        writer.CurrentArray.AddNumber(w);
                    } else {
                        // Any other width joins an open "start [w w ...]" list, or opens one at
                        // index i. A default-width entry or a run closes the list first.
                        if (!list) {
                            list = true;
                            writer.CurrentArray.AddNumber(i);
                            writer.CurrentArray.BeginArray();
                        }
                        writer.CurrentArray.AddNumber(w);
                    }
                }
                if (list) {
                    writer.CurrentArray.Close();
                }
            }
            // Closes /W itself. An empty font yields /W [] and /DW 0.
            writer.CurrentArray.Close();
            writer.CurrentDictionary.AddNumber("/DW", wmin);
        }

        /// <summary>
        /// Builds the composite font: a /Type0 dictionary whose /DescendantFonts array holds one
        /// inline CID font dictionary.
        /// </summary>
        static void WriteType0Font(Font font, PdfWriter writer) {
            writer.BeginObject();
            writer.CurrentDictionary.AddName("/Type", "/Font");
            writer.CurrentDictionary.AddName("/Subtype", "/Type0");

            // Uses an embedded identity CMap stream only when fonts are embedded and that option
            // is set. Otherwise it uses the predefined /Identity-H name.
            if (writer.Options.EmbedFonts && writer.Options.UseEmbeddedCMap) {
                var encoding = new IdentityCMap(font);
                PDFIndirect eind = writer.CreateIndirect(encoding);
                eind.Writing += IdentityCMap.Save;
                writer.CurrentDictionary.AddReference("/Encoding", encoding);
            } else {
                writer.CurrentDictionary.AddName("/Encoding", "/Identity-H");
            }

            writer.CurrentDictionary.AddName("/BaseFont", "/" + font.PostScriptName);

            writer.CurrentDictionary.BeginArray("/DescendantFonts");
            writer.CurrentArray.BeginDictionary();
            writer.CurrentDictionary.AddName("/Type", "/Font");
            // OpenType fonts are described as CIDFontType0; every other kind routed here becomes
            // CIDFontType2.
            string st = "/CIDFontType2";
            if (font.Kind == FontKind.OpenType)
                st = "/CIDFontType0";
            writer.CurrentDictionary.AddName("/Subtype", st);
            writer.CurrentDictionary.AddName("/BaseFont", "/" + font.PostScriptName);
            // The Adobe-Identity-0 system info matches the identity mappings used for /Encoding
            // and /CIDToGIDMap.
            writer.CurrentDictionary.BeginDictionary("/CIDSystemInfo");
            writer.CurrentDictionary.AddString("/Registry", "Adobe");
            writer.CurrentDictionary.AddString("/Ordering", "Identity");
            writer.CurrentDictionary.AddNumber("/Supplement", 0);
            writer.CurrentDictionary.Close();

            int maxWidth;
            double averageWidth;
            // Called while the descendant dictionary is current, so /W and /DW land in the CID
            // font, not the Type0 dictionary.
            WriteWidths(font, writer, out averageWidth, out maxWidth);
            writer.CurrentDictionary.AddName("/CIDToGIDMap", "/Identity");
            FontDescriptor fd = new FontDescriptor(font, averageWidth, maxWidth);
            PDFIndirect fdind = writer.CreateIndirect(fd);
            fdind.Writing += FontDescriptor.Save;
            writer.CurrentDictionary.AddReference("/FontDescriptor", fd);

            // Closes the descendant dictionary and then the array. This must happen before
            // /ToUnicode is added, because /ToUnicode belongs to the outer Type0 dictionary.
            writer.CurrentDictionary.Close();
            writer.CurrentArray.Close();

            if (writer.Options.EmbedFonts) {
                ToUnicode fu = new ToUnicode(font);
                fdind = writer.CreateIndirect(fu);
                fdind.Writing += ToUnicode.Save;
                writer.CurrentDictionary.AddReference("/ToUnicode", fu);
            }

            writer.CurrentDictionary.Close();
            writer.EndObject();
        }
        #endregion

        /// <summary>
        /// Entry point. Derived fonts are written through their parent, and the switch on Kind
        /// picks the builder.
        /// </summary>
        public static void Write(Font font, PdfWriter writer)
        {
            var derived = font as DerivedFont;
            if (derived != null)
            {
                font = derived.Parent;
            }
            switch (font.Kind)
            {
                case FontKind.Type1:
                case FontKind.Type1C:
                    WriteType1Font(font, writer);
                    break;
                case FontKind.CIDFontType2:
                case FontKind.TrueTypeCollection:
                case FontKind.TrueType:
                case FontKind.OpenType:
                    WriteType0Font(font, writer);
                    break;
                case FontKind.Cff:
                case FontKind.CidCff:
                    // For Cff and CidCff kinds, and any kind not listed, nothing is written and no
                    // object is begun.
                    break;
            }
        }

        #region Inner types
        /// <summary>
        /// Carries the font whose program FontFile.Save embeds as a stream object. It is registered
        /// from FontDescriptor.Save.
        /// </summary>
        struct FontFile {
            readonly Font font;

            public FontFile(Font font) {
                this.font = font;
            }

            public static void Save(PdfWriter writer, object state) {
                var fd = (FontFile)state;
                var font = fd.font;
                writer.BeginObject();

                // Serializes the whole program into memory and rewinds it, so it can be measured
                // and streamed. A collection font writes its TrueTypeTables rather than itself.
                Stream stm = new MemoryStream();
                if (font.Kind == FontKind.TrueTypeCollection)
                    ((TrueTypeCollectionFont)font).TrueTypeTables.Save(stm, writer.EmbeddingOptions);
                else
                    font.Save(stm, writer.EmbeddingOptions);
                stm.Seek(0, SeekOrigin.Begin);

                // Adds the length keys the stream dictionary needs for each kind. /Length1 is the
                // uncompressed byte count from the memory stream. The Type1 case casts to
                // Type1BinaryFont to read its three segment lengths.
                switch (font.Kind) {
                    case FontKind.Type1:
                        var t1 = (Type1BinaryFont)font;
                        writer.CurrentDictionary.AddNumber("/Length1", t1.Length1);
                        writer.CurrentDictionary.AddNumber("/Length2", t1.Length2);
                        writer.CurrentDictionary.AddNumber("/Length3", t1.Length3);
                        break;
                    case FontKind.TrueTypeCollection:
                    case FontKind.TrueType:
                        writer.CurrentDictionary.AddNumber("/Length1", (int)stm.Length);
                        break;
                    case FontKind.Type1C:
                        writer.CurrentDictionary.AddName("/Subtype", "/Type1C");
                        break;
                    case FontKind.CIDFontType2:
                    case FontKind.OpenType:
                        writer.CurrentDictionary.AddNumber("/Length1", (int)stm.Length);
                        writer.CurrentDictionary.AddName("/Subtype", "/OpenType");
                        break;
                    case FontKind.Cff: // see 5.8 Embedded CFF Fonts in PDF 1.7 spec p.424
                    case FontKind.CidCff:
                        break;
                }
                // The filtered length is known only after WriteStream returns. So /Length points
                // to a fresh key object, and that object's number is written right after the
                // stream object ends.
                object len = new object();
                writer.CurrentDictionary.AddReference("/Length", len);
                writer.SetFilter(StreamKind.File);
                writer.WriteFilter();
                writer.CurrentDictionary.Close();
                long length = writer.WriteStream(stm, false, true);
                writer.EndObject();
                writer.BeginIndirect(len);
                writer.WriteNumber(length);
                writer.Output.Append('\r');

                writer.EndObject();

            }
        }

        /// <summary>
        /// Carries the font whose ToUnicode CMap is written by ToUnicode.Save.
        /// </summary>
        struct ToUnicode {
            readonly Font font;

            public ToUnicode(Font font) {
                this.font = font;
            }

            public static void Save(PdfWriter writer, object state)
            {
                var fu = (ToUnicode)state;
                var font = fu.font;

                MemoryStream stm = new MemoryStream();
                StreamWriter wr = new StreamWriter(stm);

                // The CMap is built as PostScript text, with CMapType 2 and a fixed
                // Adobe-Identity-0 system info.
                wr.Write("/CIDInit /ProcSet findresource begin 12 dict begin begincmap /CIDSystemInfo <</Registry (Adobe) /Ordering (Identity) /Supplement 0>> def /CMapName /Temp def /CMapType 2 def ");
                wr.Write("1 begincodespacerange ");
                // The codespace covers glyph ids 0 to GlyphCount-1 as 4-digit hex. X4 pads to at
                // least four digits.
                wr.Write("<0000> <" + (font.GlyphCount - 1).ToString("X4") + "> ");
                wr.Write("endcodespacerange ");

                // count bounds the Unicode list. The inner loop stops at count even when the range
                // runs to GlyphCount-1.
                int count = font.Encoding.GlyphCount;
                List<int> u = font.Encoding.UnicodeCodes;

                // Glyph 0 is left out. The arrays hold one Unicode value per glyph from 1 upward,
                // one range per high byte, so u must have at least count entries.
                for (int lo = 1; lo < font.GlyphCount; lo = (lo | 0xFF) + 1)
                {
                    // Each pass covers at most one block of 256 ids. For example, with GlyphCount
                    // 600 the ranges are 0001-00FF, 0100-01FF and 0200-0257.
                    int hi = Math.Min(lo | 0xFF, font.GlyphCount - 1);
                    wr.Write(" 1 beginbfrange <" + lo.ToString("X4") + "> <" + hi.ToString("X4") + "> [");
                    // Writes one destination per glyph in the range, in glyph order, as the
                    // bfrange array form requires.
                    for (int i = lo; i <= hi && i < count; i++)
                    {
                        wr.Write("<" + u[i].ToString("X4") + "> ");
                    }
                    wr.Write("] endbfrange ");
                }

                wr.Write("endcmap CMapName currentdict /CMap defineresource pop end end ");
                wr.Flush();
                stm.Seek(0, SeekOrigin.Begin);

                // Written with the Content filter kind and the same deferred /Length pattern as
                // FontFile.Save.
                object len = new object();
                writer.BeginObject();
                writer.SetFilter(StreamKind.Content);
                writer.WriteFilter();
                writer.CurrentDictionary.AddReference("/Length", len);
                writer.CurrentDictionary.Close();
                long length = writer.WriteStream(stm, false, true);
                writer.EndObject();
                writer.BeginIndirect(len);
                writer.WriteNumber(length);
                writer.Output.Append('\r');
                writer.EndObject();
            }
        }

        /// <summary>
        /// Carries the font and the widths computed by the font builders until FontDescriptor.Save
        /// runs. It writes the descriptor and, where needed, registers the font program and writes
        /// a CIDSet stream.
        /// </summary>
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

            public static void Save(PdfWriter writer, object state)
            {
                var fd = (FontDescriptor)state;
                var font = fd.font;
                writer.BeginObject();
                writer.CurrentDictionary.AddName("/Type", "/FontDescriptor");
                writer.CurrentDictionary.AddName("/FontName", "/" + font.PostScriptName);
                writer.CurrentDictionary.AddString("/FontFamily", font.FontFamily);
                writer.CurrentDictionary.AddName("/FontStretch", "/" + FontStretch.ToString(font.Stretch));
                writer.CurrentDictionary.AddNumber("/FontWeight", font.Weight);
                // /Flags is fixed at 4, the Symbolic bit in the PDF flag layout.
                writer.CurrentDictionary.AddNumber("/Flags", 4);
                // Converts the bounding box and vertical metrics from font units to the 1000-unit
                // glyph space. For example, Ascent 1536 with UnitsPerEm 2048 gives 750.
                writer.CurrentDictionary.AddRectangle("/FontBBox", new Rectangle(
                    font.FontBBox.X * 1000 / font.UnitsPerEm,
                    font.FontBBox.Y * 1000 / font.UnitsPerEm,
                    font.FontBBox.Width * 1000 / font.UnitsPerEm,
                    font.FontBBox.Height * 1000 / font.UnitsPerEm
                    ));
                writer.CurrentDictionary.AddNumber("/ItalicAngle", font.ItalicAngle);
                writer.CurrentDictionary.AddNumber("/Ascent", font.Ascent * 1000 / font.UnitsPerEm);
                writer.CurrentDictionary.AddNumber("/Descent", font.Descent * 1000 / font.UnitsPerEm);
                writer.CurrentDictionary.AddNumber("/CapHeight", font.CapHeight * 1000 / font.UnitsPerEm);
                writer.CurrentDictionary.AddNumber("/XHeight", font.XHeight * 1000 / font.UnitsPerEm);
                // Only Type1Font supplies stems. Every other font gets /StemV 0 and no /StemH.
                Type1Font t1 = font as Type1Font;
                if (font is Type1Font)
                {
                    writer.CurrentDictionary.AddNumber("/StemV", t1.StemV);
                    writer.CurrentDictionary.AddNumber("/StemH", t1.StemH);
                }
                else
                    writer.CurrentDictionary.AddNumber("/StemV", 0);

                MemoryStream cidset = null;

                // Type1 binary fonts list their glyph names in /CharSet instead of getting a
                // CIDSet.
                if (font is Type1BinaryFont)
                {
                    var t2 = (Type1BinaryFont)font;
                    string st = "";
                    var listStrings = t2.GlyphNames;
                    foreach (string glif in listStrings)
                        st += glif + "/";
                    // Drops the trailing separator. This needs at least one glyph name: an empty
                    // list leaves st empty, and Remove(-1) throws.
                    st = st.Remove(st.Length - 1);
                    writer.CurrentDictionary.AddString("/CharSet", st);
                }
                else if (font.Kind != FontKind.Type1C)
                {
                    //CIDSet need is only for CIDFont
                    cidset = new MemoryStream();
                    // Builds a bitmap with one set bit per glyph, most significant bit first.
                    // Example: GlyphCount 13 gives one 0xFF byte, then bits 5 and (byte)(0xFF <<
                    // 3) = 0xF8.
                    byte[] buffer = new byte[font.GlyphCount / 8];
                    for (int i = 0; i < font.GlyphCount / 8; i++)
                        buffer[i] = 0xFF;
                    cidset.Write(buffer, 0, buffer.Length);
                    byte bits = (byte)(font.GlyphCount % 8);
                    if (bits != 0)
                        cidset.WriteByte((byte)(0xFF << (8 - bits)));
                    cidset.Seek(0, SeekOrigin.Begin);
                    // The MemoryStream itself is the reference key. It is written under that key
                    // after the descriptor object ends.
                    writer.CurrentDictionary.AddReference("/CIDSet", cidset);
                }

                writer.CurrentDictionary.AddNumber("/AvgWidth", fd.averageWidth);
                writer.CurrentDictionary.AddNumber("/MaxWidth", fd.maxWidth);

                // /FontFile is used for Type1, /FontFile2 for TrueType and collections, and
                // /FontFile3 for every other kind.
                string key = "/FontFile3";
                switch (font.Kind)
                {
                    case FontKind.Type1:
                        key = "/FontFile";
                        break;
                    case FontKind.TrueTypeCollection:
                    case FontKind.TrueType:
                        key = "/FontFile2";
                        break;
                }

                // The font program is registered only when embedding. The deferred FontFile.Save
                // then writes the stream.
                if (writer.Options.EmbedFonts)
                {
                    FontFile ff = new FontFile(font);
                    PDFIndirect ffind = writer.CreateIndirect(ff);
                    ffind.Writing += FontFile.Save;
                    writer.CurrentDictionary.AddReference(key, ff);
                }

                writer.CurrentDictionary.Close();
                writer.EndObject();

                // The CIDSet stream is written here directly, not through a Writing handler. It
                // follows the same indirect /Length pattern as the other streams.
                if (cidset != null)
                {
                    writer.BeginIndirect(cidset);
                    writer.BeginObject();
                    object len2 = new object();
                    writer.CurrentDictionary.AddReference("/Length", len2);
                    writer.SetFilter(StreamKind.File);
                    writer.WriteFilter();
                    writer.CurrentDictionary.Close();
                    long length2 = writer.WriteStream(cidset, false, true);
                    writer.EndObject();
                    writer.BeginIndirect(len2);
                    writer.WriteNumber(length2);
                    writer.Output.Append('\r');
                    writer.EndObject();
                }

            }
        }

        /// <summary>
        /// Carries the font for an embedded CMap that maps each 2-byte code to the CID of the same
        /// number.
        /// </summary>
        struct IdentityCMap {
            Font font;

            public IdentityCMap(Font font) {
                this.font = font;
            }

            public static void Save(PdfWriter writer, object state) {
                Font font = ((IdentityCMap)state).font;
                MemoryStream stm = new MemoryStream();
                StreamWriter wr = new StreamWriter(stm);
                // Writes a complete CMap resource, with its structural comments, named TempCMap
                // with Adobe-Identity-0 system info.
                wr.WriteLine("%!PS-Adobe-3.0 Resource-CMap");
                wr.WriteLine("%%DocumentNeededResources: ProcSet (CIDInit)");
                wr.WriteLine("%%IncludeResource: ProcSet (CIDInit)");
                wr.WriteLine("%%BeginResource: CMap (TempCMap)");
                wr.WriteLine("%%Title: (TempCMap Adobe Identity 0)");
                wr.WriteLine("%%Version: 1");
                wr.WriteLine("%%EndComments");
                wr.WriteLine();
                wr.WriteLine("/CIDInit /ProcSet findresource begin");
                wr.WriteLine("12 dict begin");
                wr.WriteLine("begincmap");
                wr.WriteLine("/CIDSystemInfo 3 dict dup begin");
                wr.WriteLine("/Registry (Adobe) def");
                wr.WriteLine("/Ordering (Identity) def");
                wr.WriteLine("/Supplement 0 def");
                wr.WriteLine("end def");
                wr.WriteLine("/CMapName /TempCMap def");
                wr.WriteLine("/CMapVersion 1 def");
                wr.WriteLine("/CMapType 0 def");
                wr.WriteLine("/UIDOffset 0 def");
                wr.WriteLine("/WMode 0 def");
                // Both the codespace and the single cidrange run from 0000 to GlyphCount-1. The
                // trailing 0 is the first CID, so code n maps to CID n.
                wr.WriteLine("1 begincodespacerange");
                wr.WriteLine("<0000> <" + (font.GlyphCount - 1).ToString("X4") + ">");
                wr.WriteLine("endcodespacerange");
                wr.WriteLine("1 begincidrange");
                wr.WriteLine("<0000> <" + (font.GlyphCount - 1).ToString("X4") + "> 0");
                wr.WriteLine("endcidrange");
                wr.WriteLine("endcmap CMapName currentdict /CMap defineresource pop");
                wr.WriteLine("end");
                wr.WriteLine("end");
                wr.WriteLine("%%EndResource");
                wr.WriteLine("%%EOF");
                wr.Flush();
                stm.Seek(0, SeekOrigin.Begin);

                // The stream dictionary repeats /CMapName, /CIDSystemInfo and /WMode from the CMap
                // text. /Length uses the same deferred key-object pattern.
                writer.BeginObject();
                writer.CurrentDictionary.AddName("/Type", "/CMap");
                writer.CurrentDictionary.AddName("/CMapName", "/TempCMap");
                writer.CurrentDictionary.BeginDictionary("/CIDSystemInfo");
                writer.CurrentDictionary.AddString("/Registry", "Adobe");
                writer.CurrentDictionary.AddString("/Ordering", "Identity");
                writer.CurrentDictionary.AddNumber("/Supplement", 0);
                writer.CurrentDictionary.Close();
                writer.CurrentDictionary.AddNumber("/WMode", 0);
                object len = new object();
                writer.CurrentDictionary.AddReference("/Length", len);
                writer.CurrentDictionary.Close();
                long length = writer.WriteStream(stm, false, true);
                writer.EndObject();
                writer.BeginIndirect(len);
                writer.WriteNumber(length);
                writer.EndObject();
            }
        }
        #endregion
    }
}
