using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using Dalronia.Core;
using Dalronia.Fonts.Callbacks;
using Dalronia.Publisher;
using Dalronia.Publisher.Xml.Alt;
using Xunit;

namespace Dalronia.Tests
{
    // The Workstation's format job behind the licence: the input formats registered as the licence module registers
    // them (PipelineConfigurator.Configure), a page appended to a document and recorded by the ALT (or PDF) writer.
    public partial class WorkstationPageTests
    {
        [Fact]
        public void FoPageWithNoFontFolderIsLaidOutInAStandardFont()
        {
            // No font folder and no system font here: the default font (Arial) is the standard Helvetica.
            MemoryStream pdf = new MemoryStream();
            using (PublishDocument document = Publish(".fo", Fo("<fo:block>Hello world</fo:block>"), TransformSourceKind.XslFo, false))
                new Dalronia.Pdf.PdfDocumentWriter(document.Document).Save(pdf, new Log(), 1);
            Assert.Contains("/BaseFont /Helvetica", Encoding.ASCII.GetString(pdf.ToArray()));
        }

        [Fact]
        public void BlockWithBreakBeforePageStartsPageTwo()
        {
            string alt = Alt(".fo", Fo("<fo:block font-family=\"DejaVu Sans\"><fo:block>One</fo:block><fo:block break-before=\"page\">Two</fo:block></fo:block>"), TransformSourceKind.XslFo, 2);
            // "Two" heads page 2 where "One" stands on page 1.
            Assert.Matches("label=\"2\">\\s*<group>\\s*<text transform=\"1 0 0 1 56.69291 -65.97514\" unicodes=\"Two\"", alt);
        }

        [Fact]
        public void FoBlockBackgroundAndCellBordersAreDrawn()
        {
            string alt = Alt(".fo", Fo("<fo:block font-family=\"DejaVu Sans\"><fo:block background-color=\"red\">Red</fo:block><fo:table><fo:table-column column-width=\"50mm\"/>"
                + "<fo:table-body><fo:table-row><fo:table-cell border=\"1pt solid blue\"><fo:block>A</fo:block></fo:table-cell></fo:table-row></fo:table-body></fo:table></fo:block>"), TransformSourceKind.XslFo, 1);
            // The block's line (11.64 pt) filled in red across the region; the cell's four sides in blue.
            Assert.Contains("<path path-data=\"M 56.69291,-68.33354 L 538.58268,-68.33354 L 538.58268,-56.69291 L 56.69291,-56.69291 Z\" fill=\"sRGB(1,0,0)\" />", alt);
            Assert.Equal(4, Regex.Matches(alt, "stroke=\"sRGB\\(0,0,1\\)\"").Count);
        }

        [Fact]
        public void XhtmlPageIsLaidOutAsItsHtmlTwin()
        {
            const string body = "<body style=\"font-family: 'DejaVu Sans'\"><h1>Title</h1><p>Hello world</p></body></html>";
            string html = Alt(".html", "<html>" + body, TransformSourceKind.Html, 1);
            string xhtml = Alt(".xhtml", "<html xmlns=\"http://www.w3.org/1999/xhtml\">" + body, TransformSourceKind.Xhtml, 1);
            // The default style sheet: the heading at 20 pt, the text 6 pt in from the page edge; the first block drops its default top margin.
            Assert.Contains("<text transform=\"1 0 0 1 6 817.32531\" unicodes=\"Title\" glyphs=\"55;76;87;79;72\" font=\"{Font1}\" em=\"20\"", xhtml);
            Assert.Equal(html, xhtml);
        }

        [Fact]
        public void SvgViewBoxIsMappedOntoItsPage()
        {
            string alt = Alt(".svg", "<svg xmlns=\"http://www.w3.org/2000/svg\" width=\"200pt\" height=\"120pt\" viewBox=\"0 0 200 120\"><rect x=\"10\" y=\"10\" width=\"180\" height=\"100\" fill=\"red\"/></svg>", TransformSourceKind.Svg, 1);
            // User units are read as pixels (0.75 pt); the viewBox group scales that 150x90 onto the 200x120 pt page,
            // so the rect stands at 10..190 x 10..110 pt.
            Assert.Matches("<page bbox=\"0 0 200 120\" label=\"1\">\\s*<group transform=\"1.33333 0 0 1.33333 0 -40\">\\s*<path path-data=\"M 7.5,112.5 L 142.5,112.5 L 142.5,37.5 L 7.5,37.5 Z\"", alt);
        }

        private static string Fo(string blocks)
        {
            return "<fo:root xmlns:fo=\"http://www.w3.org/1999/XSL/Format\"><fo:layout-master-set>"
                + "<fo:simple-page-master master-name=\"A4\" page-width=\"210mm\" page-height=\"297mm\" margin=\"20mm\"><fo:region-body/></fo:simple-page-master>"
                + "</fo:layout-master-set><fo:page-sequence master-reference=\"A4\"><fo:flow flow-name=\"xsl-region-body\">"
                + blocks + "</fo:flow></fo:page-sequence></fo:root>";
        }

        private static string Alt(string extension, string content, TransformSourceKind kind, int pages)
        {
            using (PublishDocument document = Publish(extension, content, kind, true))
            {
                Assert.Equal(pages, document.PageCount);
                MemoryStream alt = new MemoryStream();
                new AltWriter(document.Document).Save(alt, new Log(), 72);
                return Encoding.UTF8.GetString(alt.ToArray());
            }
        }

        private static PublishDocument Publish(string extension, string content, TransformSourceKind kind, bool fontFolder)
        {
            string path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + extension);
            File.WriteAllText(path, content);
            Security.Load(null);
            APEngine engine = new APEngine(false);
            // XSL-FO, SVG and HTML, as the licence module registers them.
            PipelineConfigurator.Configure(engine, 0x0002 | 0x0004 | 0x0008);
            if (fontFolder)
            {
                string folder = Path.Combine(Path.GetTempPath(), "page-fonts-" + System.Diagnostics.Process.GetCurrentProcess().Id);
                Directory.CreateDirectory(folder);
                // An engine of an earlier test may still hold the font file open.
                if (!File.Exists(Path.Combine(folder, "DejaVuSans.ttf")))
                    File.Copy("/usr/share/fonts/truetype/dejavu/DejaVuSans.ttf", Path.Combine(folder, "DejaVuSans.ttf"));
                engine.Processor.Pipeline.AddFolder(FontFolder.Create(folder, engine.Processor.InputOptions, engine.Processor.Pipeline));
            }
            PublishDocument document = engine.CreateDocument(new PublisherSection());
            document.Append(engine.Load(path, kind));
            return document;
        }
    }
}
