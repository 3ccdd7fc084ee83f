/*
 * Renders an SVG whose textPath refers to a translated two-segment path, then checks in the Alt
 * output where the glyph after the path's corner point lands. The test copies a system DejaVu Sans
 * file into a temporary font folder and registers that folder with the engine's pipeline. It then
 * loads the SVG as an XML source into a publish document and saves the document's Alt form at 72.
 */
using System.IO;
using System.Text;
using Dalronia.Core;
using Dalronia.Fonts.Callbacks;
using Dalronia.Publisher;
using Dalronia.Publisher.Xml.Alt;
using Xunit;

namespace Dalronia.Tests
{
    public partial class DrawingTests
    {
        [Fact]
        public void SvgTextPathFollowsAMovedPathOfTwoSegments()
        {
            string folder = Path.Combine(Path.GetTempPath(), "svg-textpath-fonts");
            Directory.CreateDirectory(folder);
            // Needs DejaVu Sans at that system path; overwriting is on, so repeated runs can reuse
            // the folder.
            File.Copy("/usr/share/fonts/truetype/dejavu/DejaVuSans.ttf", Path.Combine(folder, "DejaVuSans.ttf"), true);
            string path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".svg");
            // Both segments lie on y 50, so together they form one straight line, and the
            // transform moves it down to y 60.
            File.WriteAllText(path, "<svg xmlns=\"http://www.w3.org/2000/svg\" xmlns:xlink=\"http://www.w3.org/1999/xlink\" width=\"200\" height=\"100\">"
                + "<defs><path id=\"p\" transform=\"translate(0,10)\" d=\"M 10 50 L 60 50 L 190 50\"/></defs>"
                + "<text font-family=\"DejaVu Sans\" font-size=\"20\"><textPath xlink:href=\"#p\">Hello world</textPath></text></svg>");
            Security.Load(null);
            APEngine engine = new APEngine(false);
            PipelineConfigurator.Configure(engine, 0x0004);
            engine.Processor.Pipeline.AddFolder(FontFolder.Create(folder, engine.Processor.InputOptions, engine.Processor.Pipeline));
            using (PublishDocument document = engine.CreateDocument(new PublisherSection()))
            {
                document.Append(engine.Load(path, TransformSourceKind.Xml));
                MemoryStream alt = new MemoryStream();
                new AltWriter(document.Document).Save(alt, new Log(), 72);
                string page = Encoding.UTF8.GetString(alt.ToArray());
                // The path is one straight line at y 60 (45 points from the top, 30 above the bottom): the w past the
                // corner at x 60 stays upright on it.
                Assert.Contains("<text transform=\"1 0 0 1 50.28809 30\" unicodes=\"w\"", page);
            }
        }
    }
}
