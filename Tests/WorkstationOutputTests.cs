/*
 * Every test opens the same page through Open and hands the laid-out document to one output
 * writer. The writer saves into a memory stream, which is read back in the output's own form: the
 * XPS package as a zip, the PNG as a bitmap, the PDF as Latin-1 text. Open shares one temporary
 * folder per process across tests, so the source files are written once and later calls only load
 * them again.
 */
using System.Drawing;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using Dalronia.Core;
using Dalronia.Drawing.Gradients;
using Dalronia.Fonts.Callbacks;
using Dalronia.Publisher;
using Dalronia.Publisher.Configuration;
using Dalronia.Publisher.Xps.Signing;
using Xunit;
using ZipArchive = Zip.Archive.ZipArchive;

namespace Dalronia.Tests
{
    // The Workstation's outputs behind the edition check: an SVG page (a red rectangle, a blue circle, blue text in
    // DejaVu Sans) laid out by the engine, then written by the writer each output format's Save creates.
    public partial class WorkstationOutputTests
    {
        [Fact]
        public void XpsHoldsThePageAsFixedPageMarkup()
        {
            MemoryStream xps = new MemoryStream();
            using (PublishDocument document = Open(new PublisherSection()))
                new XpsWriter(document.Document).Save(xps, new Log(), 1);
            // Reading from a fresh stream over the written bytes starts at position zero; the
            // writer left the first stream at its end.
            ZipArchive package = new ZipArchive(new MemoryStream(xps.ToArray()));
            string page = new StreamReader(package.GetInputStream(package.GetEntry("Documents/1/Pages/1.fpage"))).ReadToEnd();
            // In 1/96 inch, as the SVG's pixels: the page, the shapes in their colours, the drawn image (a form) as a
            // brush resource, the text on its baseline.
            Assert.StartsWith("<FixedPage Width=\"200\" Height=\"100\"", page.TrimStart('\uFEFF'));
            Assert.Contains("<Path Data=\"M 10,10 L 90,10 L 90,50 L 10,50 Z\" Fill=\"#FFFF0000\" />", page);
            Assert.Contains("Stroke=\"#FF0000FF\" StrokeMiterLimit=\"4\" StrokeThickness=\"1\"", page);
            Assert.Matches("<VisualBrush [^>]*Viewport=\"0,0,10,10\"[^>]*x:Key=\"Form1\">\\s*<VisualBrush.Visual>\\s*<Canvas>\\s*<Canvas>\\s*<Path Data=\"M 0,0 L 5,0 L 5,5 L 0,5 Z\" Fill=\"#FF00FF00\" />", page);
            // The 20 × 20 image drawn from the 10 × 10 form scales by 20 / 10 = 2 and moves to the
            // image's corner at 100,60.
            Assert.Contains("<Canvas RenderTransform=\"2,0,0,2,100,60\">", page);
            Assert.Contains("<Path Fill=\"{StaticResource Form1}\" Data=\"M 0,0 H 10 V 10 H 0 Z \"", page);
            // The 20 px text is written at an em size of 15 under a 1.33333 scale, and 15 ×
            // 1.33333 = 20. Likewise the origin 7.5,60 lands at 10,80, the text's own x and y.
            Assert.Matches("<Glyphs RenderTransform=\"1.33333,0,0,1.33333,0,0\" OriginX=\"7.5\" OriginY=\"60\" FontRenderingEmSize=\"15\" Fill=\"#FF0000FF\" [^>]*UnicodeString=\"Hello\"", page);
        }

        [Fact]
        public void ImageDrawsTheTextAtItsPlace()
        {
            MemoryStream png = new MemoryStream();
            using (PublishDocument document = Open(new PublisherSection()))
                new GdiPageRenderer(document.Document).Save(png, System.Drawing.Imaging.ImageFormat.Png, new Log(), 1);
            Bitmap bitmap = new Bitmap(png);
            // The H's left stem (x 12-14) stands from the cap height (y 66) down to the baseline (y 80).
            Assert.Equal(Color.Blue.ToArgb(), bitmap.GetPixel(13, 72).ToArgb());
            // y 62 lies above the cap height and y 82 below the baseline, so white there shows the
            // stem stops where the glyph does.
            Assert.Equal(Color.White.ToArgb(), bitmap.GetPixel(13, 62).ToArgb());
            Assert.Equal(Color.White.ToArgb(), bitmap.GetPixel(13, 82).ToArgb());
        }

        [Fact]
        public void PdfAWritesTheXmpMetadataTheCatalogNames()
        {
            PublisherSection section = new PublisherSection();
            // The section asks for PDF/A-1b and the writer has ApplyConformance on; the XMP packet
            // must then name part 1, conformance B.
            section.Pdf.ConformanceLevel = ConfigurationPreset.PdfA1b;
            section.Pdf.RegistryName = "sRGB IEC61966-2.1";
            MemoryStream pdf = new MemoryStream();
            using (PublishDocument document = Open(section))
                new Dalronia.Pdf.PdfDocumentWriter(document.Document) { ApplyConformance = true }.Save(pdf, new Log(), 72);
            // Latin-1 maps every byte to one character, so binary streams decode without loss and
            // the PDF keywords stay searchable as text.
            string text = Encoding.GetEncoding("iso-8859-1").GetString(pdf.ToArray());
            // The object number comes from the first /Metadata reference in the file.
            string metadata = Regex.Match(text, "/Metadata (\\d+) 0 R").Groups[1].Value;
            // The pattern finds that object by number and requires /Type /Metadata and /Subtype
            // /XML in its dictionary. It captures the stream lazily, across lines, up to
            // endstream; the packet must be stored uncompressed for LoadXml to read it.
            Match xmp = Regex.Match(text, "\\s" + metadata + " 0 obj\\s*<<\\s*/Type /Metadata\\s*/Subtype /XML[^>]*>>\\s*stream\\r?\\n(.*?)endstream", RegexOptions.Singleline);
            XmlDocument packet = new XmlDocument();
            packet.LoadXml(xmp.Groups[1].Value);
            XmlNamespaceManager names = new XmlNamespaceManager(packet.NameTable);
            names.AddNamespace("pdfaid", "http://www.aiim.org/pdfa/ns/id/");
            Assert.Equal("1", packet.SelectSingleNode("//pdfaid:part", names).InnerText);
            Assert.Equal("B", packet.SelectSingleNode("//pdfaid:conformance", names).InnerText);
        }

        /// <summary>
        /// Returns a document holding one loaded page, which the caller disposes. Without fo it
        /// loads page.svg as XML; with fo it rewrites page.fo on each call and loads that as
        /// XSL-FO.
        /// </summary>
        private static PublishDocument Open(PublisherSection section, string fo = null)
        {
            string folder = Path.Combine(Path.GetTempPath(), "output-test-" + System.Diagnostics.Process.GetCurrentProcess().Id);
            string path = Path.Combine(folder, "page.svg");
            // An engine of an earlier test may still hold the files open.
            if (!File.Exists(path))
            {
                Directory.CreateDirectory(folder);
                // The DejaVu Sans file is copied from a fixed system path, so these tests need it
                // installed there.
                File.Copy("/usr/share/fonts/truetype/dejavu/DejaVuSans.ttf", Path.Combine(folder, "DejaVuSans.ttf"));
                // mark.svg is a 10 × 10 picture holding a 5 × 5 lime square; both the SVG page's
                // image and the FO graphic point at it.
                File.WriteAllText(Path.Combine(folder, "mark.svg"), "<svg xmlns=\"http://www.w3.org/2000/svg\" width=\"10\" height=\"10\"><rect width=\"5\" height=\"5\" fill=\"lime\"/></svg>");
                File.WriteAllText(path, "<svg xmlns=\"http://www.w3.org/2000/svg\" xmlns:xlink=\"http://www.w3.org/1999/xlink\" width=\"200\" height=\"100\">"
                    + "<rect x=\"10\" y=\"10\" width=\"80\" height=\"40\" fill=\"red\"/><circle cx=\"150\" cy=\"50\" r=\"30\" stroke=\"blue\" fill=\"none\"/>"
                    + "<image x=\"100\" y=\"60\" width=\"20\" height=\"20\" xlink:href=\"mark.svg\"/>"
                    + "<text x=\"10\" y=\"80\" font-family=\"DejaVu Sans\" font-size=\"20\" fill=\"blue\">Hello</text></svg>");
            }
            // An XSL-FO page, when given, stands beside the SVG page and its files.
            if (fo != null)
                File.WriteAllText(path = Path.Combine(folder, "page.fo"), fo);
            Security.Load(null);
            APEngine engine = new APEngine(false);
            PipelineConfigurator.Configure(engine, 0x0002 | 0x0004);
            // The font folder over the temporary folder lets "DejaVu Sans" in the pages resolve to
            // the copied file.
            engine.Processor.Pipeline.AddFolder(FontFolder.Create(folder, engine.Processor.InputOptions, engine.Processor.Pipeline));
            PublishDocument document = engine.CreateDocument(section);
            document.Append(engine.Load(path, fo == null ? TransformSourceKind.Xml : TransformSourceKind.XslFo));
            return document;
        }
    }
}
