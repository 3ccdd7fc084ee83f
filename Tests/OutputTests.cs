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
    }
}
