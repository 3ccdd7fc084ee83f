using System.Collections;
using System.Drawing;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using Dalronia.Dom.Nodes;
using Dalronia.Pdf;
using Dalronia.Drawing;
using Dalronia.Drawing.Colors;
using Dalronia.Drawing.Document;
using Dalronia.Drawing.Document.PDF;
using Dalronia.Drawing.Document.Rendering;
using Xunit;
using Rectangle2 = Dalronia.Core.Rectangle2;
using FontFile = Dalronia.Fonts.FontFile;
using FontFile2 = Dalronia.Fonts.FontFile2;
using Type1Font = Dalronia.Drawing.Documents.PDF.Type1Font;
using PdfGlyphCode = Dalronia.Drawing.Documents.PDF.PdfGlyphCode;

// The tests share the engine's global registries (the formats of ImageImporterRegistry that
// DocumentContext.Place walks, the licence state), which one test must not change while another
// reads them: the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Dalronia.Tests
{
    using PdfDocumentWriter = Dalronia.Drawing.Document.PDF.PdfDocumentWriter;
    using Document = Dalronia.Pdf.Document;
    // The GDI+ writer (TiffDocument, the TIFF and preview output): a page records what is drawn on
    // it and replays it onto a Graphics, turning the bottom-up page space into top-down pixels.
    public class OutputTests
    {
        [Fact]
        public void TiffPageReplaysItsDrawingBottomUp()
        {
            TiffDocument document = new TiffDocument(null, new DocumentMerger(), "TIFF");
            PageBase page = document.AddPage(new Rectangle2(0, 0, 100, 100));
            ContentRecorder recorder = (ContentRecorder)page[new OutlineLevel()];
            recorder.SetFillColor(new RgbColor(1, 0, 0));
            recorder.AddRectangle(0, 0, 100, 40);
            recorder.PaintPath(PageFlags.Fill);

            using (Bitmap bitmap = new Bitmap(100, 100))
            using (Graphics graphics = Graphics.FromImage(bitmap))
            {
                graphics.Clear(Color.White);
                recorder.Render(graphics, new AffineMatrix(), new VisibilityOptions());
                graphics.Flush();

                Assert.Equal(Color.Red.ToArgb(), bitmap.GetPixel(50, 80).ToArgb());
                Assert.Equal(Color.White.ToArgb(), bitmap.GetPixel(50, 20).ToArgb());
            }
        }

        // The PDF object library writes a document: each object starts where the cross-reference
        // table says, a stream is Flate-encoded in the file and decodes back, a title with a char
        // above U+00FF is written as UTF-16BE behind FE FF.
        [Fact]
        public void PdfDocumentWritesItsObjectsAtTheirCrossReferenceOffsets()
        {
            ParsedDocument document = new ParsedDocument("");
            Dalronia.Pdf.Page page = document.Writer.Add();
            PdfDictionary flate = PdfFactory.CreateDictionary();
            flate["Filter"] = PdfFactory.CreateName("FlateDecode");
            PdfStream content = PdfFactory.CreateStream(new MemoryStream(Encoding.ASCII.GetBytes("0 0 m 72 72 l S")), flate, true);
            page.Dictionary["Contents"] = document.IndirectObjects.Add(content);
            document.Info["Title"] = PdfFactory.CreateTextString("Snow \u2603");

            MemoryStream output = new MemoryStream();
            document.Write(output, "%PDF-1.4");
            string file = Encoding.GetEncoding("ISO-8859-1").GetString(output.ToArray());

            Assert.StartsWith("%PDF-1.4", file);
            int xref = int.Parse(Regex.Match(file, @"startxref\n(\d+)").Groups[1].Value);
            Assert.Equal("xref", file.Substring(xref, 4));
            MatchCollection entries = Regex.Matches(file.Substring(xref), @"(\d{10}) (\d{5}) n ");
            Assert.Equal(5, entries.Count);
            for (int i = 0; i < entries.Count; i++)
                Assert.StartsWith((i + 1) + " 0 obj", file.Substring(int.Parse(entries[i].Groups[1].Value)));
            Assert.Contains("/Title (\\376\\377", file);
            Assert.Contains("/Filter /FlateDecode", file);
            Assert.DoesNotContain("72 72 l", file);
            Assert.Equal("0 0 m 72 72 l S", new StreamReader(content.GetStream()).ReadToEnd());
        }

        // With the standard security handler the writer encrypts each string with the key of
        // the object that holds it and names the handler and the file identifier in the trailer;
        // the handler decrypts the string read from the file back.
        [Fact]
        public void PdfDocumentEncryptsItsStringsForTheStandardSecurityHandler()
        {
            ParsedDocument document = new ParsedDocument("");
            document.Info["Title"] = PdfFactory.CreateString("Quarterly figures");
#pragma warning disable 618
            StandardSecurityHandler handler = StandardSecurityHandler.Create("owner", "user", Dalronia.Xml2PDF.AccessPermissions.Print, 128, true);
#pragma warning restore 618
            MemoryStream output = new MemoryStream();
            document.Write(output, "%PDF-1.4", handler);
            string file = Encoding.GetEncoding("ISO-8859-1").GetString(output.ToArray());

            Assert.DoesNotContain("Quarterly figures", file);
            Assert.Matches(@"trailer\n<< /Size \d+ /Root 1 0 R /Info 2 0 R /Encrypt \d+ 0 R /ID \[<[0-9A-F]{32}> <[0-9A-F]{32}>\]", file);
            Assert.Contains("/Filter /Standard", file);

            string literal = Regex.Match(file, @"2 0 obj\n<</Title \(((?:\\[0-7]{3}|\\.|[^\\)])*)\)").Groups[1].Value;
            string encrypted = Regex.Replace(literal, @"\\([0-7]{3}|.)", m => m.Groups[1].Value.Length == 3
                ? ((char)System.Convert.ToInt32(m.Groups[1].Value, 8)).ToString() : m.Groups[1].Value);
            byte[] plain = handler.Decrypt(PdfFactory.CreateString(encrypted), 2, 0);
            Assert.Equal("Quarterly figures", Encoding.ASCII.GetString(plain));
        }

        // An action dictionary is wrapped by the kind its S entry names, so UriAction.Create gives
        // a URI action; a link annotation carries it into the page's Annots.
        [Fact]
        public void LinkAnnotationCarriesItsUriActionIntoThePage()
        {
            ParsedDocument document = new ParsedDocument("");
            Dalronia.Pdf.Page page = document.Writer.Add();
            LinkAnnotation link = LinkAnnotation.Create(new Dalronia.Core.Quadrilateral(new Rectangle2(10, 20, 110, 40)));
            link.Action = UriAction.Create(false, "http://example.org/");
            page.Annotations.Add(link);

            Assert.Equal("http://example.org/", Assert.IsType<UriAction>(link.Action).Uri);
            MemoryStream output = new MemoryStream();
            document.Write(output, "%PDF-1.4");
            string file = Encoding.ASCII.GetString(output.ToArray());
            Assert.Contains("/Annots [<<", file);
            Assert.Contains("/Subtype /Link", file);
            Assert.Contains("/URI (http://example.org/)", file);
        }

        // The two sections of the engine's configuration the PDF writer reads (the API's
        // Xml2PdfOptions holds them beside the formatters' sections).
        private class WriterConfig : Dalronia.Core.ConfigNode
        {
            private Dalronia.Drawing.Fonts.FontConfig font = new Dalronia.Drawing.Fonts.FontConfig();
            private PdfExportOptions pdf = new PdfExportOptions(new Dalronia.Drawing.Images.ImageSettings());

            public override Dalronia.Core.ConfigNode GetChild(string name)
            {
                return name == "font" ? (Dalronia.Core.ConfigNode)font : name == "pdf-output" ? pdf : null;
            }

            protected override void Load(ConfigElement element) { }

            protected override void Save(ConfigElement element) { }
        }

        // The PDF writer (what APDestination makes for PDF): text in an embedded TrueType font is
        // shown as two-byte glyph codes of a Type0 font, which carries the subset font program,
        // the widths of the glyphs used and a ToUnicode map back to the characters; a standard
        // font is only named. The file is read back through the PDF reader.
        [Fact]
        public void PdfWriterEmbedsATrueTypeSubsetWithWidthsAndUnicodeMap()
        {
            PdfDocumentWriter writer = new PdfDocumentWriter(new Dalronia.Core.ProgressTracker(), new WriterConfig(), new DocumentMerger());
            ContentWriter content = writer.AddPage(new Rectangle2(0, 0, 200, 100))[new OutlineLevel()];
            FontFile font = FontFile.Load("/usr/share/fonts/truetype/dejavu/DejaVuSans.ttf");
            font.IsEmbedded = font.IsSubset = true;
            font.IsFixedPitch = false;
            font.Metrics = new FontFile2(font);
            ArrayList glyphs = new ArrayList(), codes = new ArrayList();
            foreach (char c in "Snow\u2603")
            {
                Assert.True(font.HasGlyph(c, true));
                glyphs.Add(font.GetGlyphWidth((int)font.Glyphs[(int)c]));
                codes.Add((int)c);
            }
            content.SetFont(font, 14);
            content.MoveTextPosition(20, 70);
            content.ShowText(glyphs, codes);
            content.SetFont(new Type1Font(PdfGlyphCode.Helvetica, false), 12);
            content.ShowText("Hi");
            MemoryStream output = new MemoryStream();
            writer.Save(output, "", null, false);

            Dalronia.Pdf.Page page = PdfFactory.Load(new MemoryStream(output.ToArray())).Writer[0];
            Assert.Equal(200, page.MediaBox.Right);
            Assert.Contains("<00010002000300040005>Tj", new StreamReader(page.Contents.GetStream(0).GetDecodedStream()).ReadToEnd());
            PdfDictionary type0 = null, type1 = null;
            foreach (DictionaryEntry entry in (PdfDictionary)page.Resources.Dictionary["Font", true])
            {
                PdfDictionary dictionary = (PdfDictionary)((PdfObject)entry.Value).Direct;
                if (((PdfName)dictionary["Subtype", true]).Value == "Type0") type0 = dictionary; else type1 = dictionary;
            }
            Assert.Equal("Helvetica", ((PdfName)type1["BaseFont", true]).Value);
            Assert.Equal("Identity-H", ((PdfName)type0["Encoding", true]).Value);
            PdfDictionary cidFont = (PdfDictionary)((PdfArray)type0["DescendantFonts", true])[0, true];
            PdfArray widths = (PdfArray)cidFont["W", true];
            Assert.Equal(1, ((PdfNumber)widths[0, true]).AsInt);
            Assert.Equal(5, ((PdfArray)widths[1, true]).Count);
            PdfStream program = (PdfStream)((PdfDictionary)cidFont["FontDescriptor", true])["FontFile2", true];
            byte[] subset = new BinaryReader(program.GetDecodedStream()).ReadBytes(1 << 20);
            Assert.Equal(new byte[] { 0, 1, 0, 0 }, new[] { subset[0], subset[1], subset[2], subset[3] });
            Assert.True(subset.Length < new FileInfo(font.Path).Length / 10);
            string unicode = new StreamReader(((PdfStream)type0["ToUnicode", true]).GetDecodedStream()).ReadToEnd();
            Assert.Contains("<0001> <0053>", unicode);
            Assert.Contains("<0005> <2603>", unicode);
        }

        // The image writer packs a 1-bit image's pixels high bit first and pads each row to a
        // whole byte, whatever the stream's encoding.
        [Fact]
        public void ImageWriterPadsEachRowOfABitImageToAWholeByte()
        {
            using (Bitmap bitmap = new Bitmap(3, 2, System.Drawing.Imaging.PixelFormat.Format1bppIndexed))
            {
                ImageStreamWriter writer = new ImageStreamWriter(PdfLineCap.DeviceRgb, bitmap, 100);
                foreach (int[] row in new[] { new[] { 1, 0, 1 }, new[] { 0, 1, 1 } })
                {
                    foreach (int pixel in row)
                        writer.WritePixel(pixel, bitmap.PixelFormat);
                    writer.FlushBits();
                }
                Assert.Equal(new byte[] { 0xA0, 0x60 }, writer.GetOutputStream().ToArray());
            }
        }

        // A font slanted by DecoratedFont shows its text through a skewed matrix moved to the
        // text's place, and takes that matrix off again: the transform after the text is the one
        // before it.
        [Fact]
        public void SlantedTextLeavesTheTransformAsItFoundIt()
        {
            PdfDocumentWriter writer = new PdfDocumentWriter(new Dalronia.Core.ProgressTracker(), new WriterConfig(), new DocumentMerger());
            ContentWriter content = writer.AddPage(new Rectangle2(0, 0, 200, 100))[new OutlineLevel()];
            Dalronia.Drawing.Fonts.DecoratedFont font = new Dalronia.Drawing.Fonts.DecoratedFont(new Type1Font(PdfGlyphCode.Helvetica, false),
                FontStyle.Italic, 1, 1, new Dalronia.Drawing.Fonts.DecorationSettings(0.02, 0.2, 0.3, false, false));
            font.WriteText(20, 70, content, "Hi", 12);

            AffineMatrix transform = content.State.Transform;
            Assert.Equal(new double[] { 1, 0, 0, 1, 0, 0 }, new[] { transform.M11, transform.M12, transform.M21, transform.M22,
                System.Math.Round(transform.OffsetX, 9), System.Math.Round(transform.OffsetY, 9) });
        }

        // A font made bolder by DecoratedFont strokes its text in render mode 2 and then puts back
        // fill mode 0 in a form, whose render mode is not known, so later text is painted.
        [Fact]
        public void BoldenedTextInAFormPutsTheFillRenderModeBack()
        {
            PdfDocumentWriter writer = new PdfDocumentWriter(new Dalronia.Core.ProgressTracker(), new WriterConfig(), new DocumentMerger());
            PdfFormBuilder form = (PdfFormBuilder)writer.CreatePage(new Rectangle2(0, 0, 200, 100));
            Dalronia.Drawing.Fonts.DecoratedFont font = new Dalronia.Drawing.Fonts.DecoratedFont(new Type1Font(PdfGlyphCode.Helvetica, false),
                FontStyle.Regular, 1.5f, 1, new Dalronia.Drawing.Fonts.DecorationSettings(0.02, 0.2, 0.3, false, false));
            font.WriteText(20, 70, form.Writer, "Hi", 12);

            string content = new StreamReader(form.CreateFormXObject().GetStream()).ReadToEnd();
            Assert.Matches(@"2 Tr\n(.*\n)*\(Hi\)Tj\n(.*\n)*0 Tr\n", content);
        }

        // A placed PDF page is written as a form whose resources are copied with their data as
        // stored: a JPEG image keeps its DCTDecode bytes, which no filter here could encode again.
        [Fact]
        public void PlacedPdfPageKeepsItsImageDataAsStored()
        {
            Document source = PdfFactory.CreateDocument("", DocumentOpenMode.Create);
            Dalronia.Pdf.Page page = source.Writer.Add();
            page.Dictionary["MediaBox"] = PdfFactory.CreateArray(false, new int[] { 0, 0, 100, 100 });
            PdfDictionary image = PdfFactory.CreateDictionary();
            image["Subtype"] = PdfFactory.CreateName("Image");
            image["Filter"] = PdfFactory.CreateName("DCTDecode");
            byte[] jpeg = { 0xFF, 0xD8, 0x4A, 0x50, 0x45, 0x47, 0xFF, 0xD9 };
            PdfDictionary images = PdfFactory.CreateDictionary();
            images["Im0"] = source.IndirectObjects.Add(PdfFactory.CreateStream(jpeg, 0, jpeg.Length, true, image));
            PdfDictionary resources = PdfFactory.CreateDictionary();
            resources["XObject"] = images;
            page.Dictionary["Resources"] = resources;
            page.Dictionary["Contents"] = source.IndirectObjects.Add(PdfFactory.CreateStream(new MemoryStream(Encoding.ASCII.GetBytes("q 100 0 0 100 0 0 cm /Im0 Do Q"))));
            string path = Path.Combine(Path.GetTempPath(), "placed-" + System.Guid.NewGuid().ToString("N") + ".pdf");
            using (FileStream input = new FileStream(path, FileMode.Create))
                source.Write(input, "%PDF-1.4");

            PdfDocumentWriter writer = new PdfDocumentWriter(new Dalronia.Core.ProgressTracker(), new WriterConfig(), new DocumentMerger());
            Assert.NotNull(writer.Place(new Dalronia.Core.Source.FileSource(path, null),
                new Dalronia.Drawing.Document.Faces.PageWriter(writer, new Rectangle2(0, 0, 600, 800))));
            MemoryStream output = new MemoryStream();
            writer.Save(output, "", null, false);
            File.Delete(path);

            string file = Encoding.GetEncoding("ISO-8859-1").GetString(output.ToArray());
            Assert.Contains("/DCTDecode", file);
            Assert.Contains(Encoding.GetEncoding("ISO-8859-1").GetString(jpeg), file);
        }

        // A configuration, certificate, ICC profile or PDF dialog takes an existing local file
        // as it takes a URI of the same kind.
        [Fact]
        public void FileDialogKindsTakeAnExistingLocalFile()
        {
            string path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".conf");
            File.WriteAllText(path, "<config/>");
            bool taken = Dalronia.Dialogs.FileTypeHelper.IsFileOfType(path, Dalronia.Dialogs.FileTypeHelper.FileTypeKind.FormatConfig);
            File.Delete(path);
            Assert.True(taken);
        }
    }
}
