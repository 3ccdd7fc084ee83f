using System.Drawing;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using Dalronia.Dom.Nodes;
using Dalronia.Pdf;
using Dalronia.Drawing;
using Dalronia.Drawing.Colors;
using Dalronia.Drawing.Document;
using Dalronia.Drawing.Document.Rendering;
using Xunit;
using Rectangle2 = Dalronia.Core.Rectangle2;

namespace Dalronia.Tests
{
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
    }
}
