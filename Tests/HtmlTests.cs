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
    // The XHTML input format: the engine's HTML processor registered the way the licence module registers it (as a data
    // format and as an XML format), an .html file laid out by the cell layout, whose page the ALT writer then records.
    public class HtmlTests
    {
        [Fact]
        public void HtmlParagraphsAreLaidOutOnOnePage()
        {
            string page = Render("<p>Hello world</p><p>Second</p>", 1);
            // The font's glyphs (DejaVu Sans: S 54, e 72, c 70, o 82, n 81, d 71), not the characters.
            Assert.Contains("unicodes=\"Second\" glyphs=\"54;72;70;82;81;71\"", page);
            Assert.Contains("<font id=\"Font1\">", page);
            // One line (11.64) and one 1em paragraph margin (10) below "Hello world" at 826.61: the two margins collapse into one.
            Assert.Contains("transform=\"1 0 0 1 6 804.96691\" unicodes=\"Second\"", page);
        }

        [Fact]
        public void LongHtmlParagraphWrapsIntoLines()
        {
            string page = Render("<p>" + string.Concat(System.Linq.Enumerable.Repeat("wrapping words ", 80)) + "</p>", 1);
            // Each line is a text run of its own, one below the other.
            Assert.True(Regex.Matches(page, "<text transform=\"1 0 0 1 [^ ]+ ([^\"]+)\"").Cast<Match>().Select(m => m.Groups[1].Value).Distinct().Count() > 1);
        }

        private static string Render(string body, int pages)
        {
            string folder = Path.Combine(Path.GetTempPath(), "html-fonts-" + System.Diagnostics.Process.GetCurrentProcess().Id);
            Directory.CreateDirectory(folder);
            // An engine of an earlier test may still hold the font file open.
            if (!File.Exists(Path.Combine(folder, "DejaVuSans.ttf")))
                File.Copy("/usr/share/fonts/truetype/dejavu/DejaVuSans.ttf", Path.Combine(folder, "DejaVuSans.ttf"));
            string path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".html");
            File.WriteAllText(path, "<html><body style=\"font-family: 'DejaVu Sans'\">" + body + "</body></html>");
            Security.Load(null);
            APEngine engine = new APEngine(false);
            // The XSL-FO schema (bit 0x0002) registers the list-item-label tag that the HTML schema's list items name.
            PipelineConfigurator.Configure(engine, 0x0002 | 0x0008);
            engine.Processor.Pipeline.AddFolder(FontFolder.Create(folder, engine.Processor.InputOptions, engine.Processor.Pipeline));
            using (PublishDocument document = engine.CreateDocument(new PublisherSection()))
            {
                document.Append(engine.Load(path, TransformSourceKind.Html));
                Assert.Equal(pages, document.PageCount);
                MemoryStream alt = new MemoryStream();
                new AltWriter(document.Document).Save(alt, new Log(), 72);
                return Encoding.UTF8.GetString(alt.ToArray());
            }
        }
    }
}
