using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Dalronia.Core;
using Dalronia.Fonts.Callbacks;
using Dalronia.Publisher;
using Dalronia.Publisher.Xml.Alt;
using Xunit;

namespace Dalronia.Tests
{
    // The XSL-FO input format: the engine's XSL-FO processor registered as an XML format, a .fo file laid out by the
    // box layout on its page master, whose page the ALT and PDF writers then record.
    public partial class FoTests
    {
        [Fact]
        public void FoBlockIsLaidOutOnItsPageMaster()
        {
            string page = Render("<fo:block font-family=\"DejaVu Sans\" font-size=\"12pt\">Hello world</fo:block>");
            // At the page margin (20 mm = 56.69 pt), the baseline one ascent (0.928 em of DejaVu Sans) below it, in 12 pt,
            // with the font's glyphs (H 43, e 72, l 79 twice, o 82, w 90, o 82, r 85, l 79, d 71).
            Assert.Contains("transform=\"1 0 0 1 56.69291 -67.83159\" unicodes=\"Helloworld\" glyphs=\"43;72;79:2;82;90;82;85;79;71\"", page);
            Assert.Contains("em=\"12\"", page);
        }

        [Fact]
        public void LongFoBlockWrapsIntoLinesAndPages()
        {
            string page = Render("<fo:block font-family=\"DejaVu Sans\">" + string.Concat(Enumerable.Repeat("wrapping words ", 700)) + "</fo:block>", 3);
            // Each page is written as a page element of its own; each line is a text run of its own, one below the other.
            Assert.Equal(3, Regex.Matches(page, "<page bbox=").Count);
            Assert.True(Regex.Matches(page, "<text transform=\"1 0 0 1 [^ ]+ ([^\"]+)\"").Cast<Match>().Select(m => m.Groups[1].Value).Distinct().Count() > 1);
        }

        [Fact]
        public void InstreamSvgIsDrawnInItsBlock()
        {
            string page = Render("<fo:block font-family=\"DejaVu Sans\" font-size=\"12pt\">Hello</fo:block><fo:block><fo:instream-foreign-object>"
                + "<svg xmlns=\"http://www.w3.org/2000/svg\" width=\"100\" height=\"50\"><rect x=\"10\" y=\"10\" width=\"80\" height=\"30\" fill=\"blue\"/></svg>"
                + "</fo:instream-foreign-object></fo:block>");
            // The drawing (100 x 50 px = 75 x 37.5 pt) under the Hello line, its rectangle in blue.
            Assert.Contains("bbox=\"56.693 -108.162 75 37.5\"", page);
            Assert.Contains("<path path-data=\"M 7.5,30 L 67.5,30 L 67.5,7.5 L 7.5,7.5 Z\" fill=\"sRGB(0,0,1)\" />", page);
        }

        private static string Render(string blocks, int pages = 1)
        {
            string folder = Path.Combine(Path.GetTempPath(), "fo-fonts-" + System.Diagnostics.Process.GetCurrentProcess().Id);
            Directory.CreateDirectory(folder);
            // An engine of an earlier test may still hold the font file open.
            if (!File.Exists(Path.Combine(folder, "DejaVuSans.ttf")))
                File.Copy("/usr/share/fonts/truetype/dejavu/DejaVuSans.ttf", Path.Combine(folder, "DejaVuSans.ttf"));
            string path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".fo");
            File.WriteAllText(path, "<fo:root xmlns:fo=\"http://www.w3.org/1999/XSL/Format\"><fo:layout-master-set>"
                + "<fo:simple-page-master master-name=\"A4\" page-width=\"210mm\" page-height=\"297mm\" margin=\"20mm\"><fo:region-body/></fo:simple-page-master>"
                + "</fo:layout-master-set><fo:page-sequence master-reference=\"A4\"><fo:flow flow-name=\"xsl-region-body\">"
                + blocks + "</fo:flow></fo:page-sequence></fo:root>");
            Security.Load(null);
            APEngine engine = new APEngine(false);
            PipelineConfigurator.Configure(engine, 0x0002 | 0x0004);
            engine.Processor.Pipeline.AddFolder(FontFolder.Create(folder, engine.Processor.InputOptions, engine.Processor.Pipeline));
            using (PublishDocument document = engine.CreateDocument(new PublisherSection()))
            {
                document.Append(engine.Load(path, TransformSourceKind.XslFo));
                Assert.Equal(pages, document.PageCount);
                MemoryStream alt = new MemoryStream();
                new AltWriter(document.Document).Save(alt, new Log(), 72);
                return Encoding.UTF8.GetString(alt.ToArray());
            }
        }
    }
}
