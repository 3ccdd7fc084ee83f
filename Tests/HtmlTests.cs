using System.IO;
using System.Text;
using Dalronia.Core;
using Dalronia.Fonts.Callbacks;
using Dalronia.Publisher;
using Dalronia.Publisher.Xml.Alt;
using Dalronia.Xml.Dom;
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
            string folder = Path.Combine(Path.GetTempPath(), "html-fonts");
            Directory.CreateDirectory(folder);
            File.Copy("/usr/share/fonts/truetype/dejavu/DejaVuSans.ttf", Path.Combine(folder, "DejaVuSans.ttf"), true);
            string path = Path.Combine(Path.GetTempPath(), "html-test.html");
            File.WriteAllText(path, "<html><body style=\"font-family: 'DejaVu Sans'\"><p>Hello world</p><p>Second</p></body></html>");
            Security.Load(null);
            APEngine engine = new APEngine(false);
            // Only the XSL-FO schema registers this tag, which the HTML schema's list items name.
            engine.Processor.NodeCache.Register("list-item-label", 457);
            HtmlProcessor html = new HtmlProcessor(engine.Processor);
            engine.Processor.RegisterFormat(html);
            engine.Processor.RegisterXmlFormat(html);
            engine.Processor.Pipeline.AddFolder(FontFolder.Create(folder, engine.Processor.InputOptions, engine.Processor.Pipeline));
            using (PublishDocument document = engine.CreateDocument(new PublisherSection()))
            {
                document.Append(engine.Load(path, TransformSourceKind.Html));
                Assert.Equal(1, document.PageCount);
                MemoryStream alt = new MemoryStream();
                new AltWriter(document.Document).Save(alt, new Log(), 72);
                string page = Encoding.UTF8.GetString(alt.ToArray());
                // The font's glyphs (DejaVu Sans: S 54, e 72, c 70, o 82, n 81, d 71), not the characters.
                Assert.Contains("unicodes=\"Second\" glyphs=\"54;72;70;82;81;71\"", page);
                Assert.Contains("<font id=\"Font1\">", page);
            }
        }
    }
}
