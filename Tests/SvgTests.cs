/*
 * Tests for the SVG input format, each following one order: Security.Load(null), a new APEngine,
 * PipelineConfigurator.Configure with bit 0x0004, CreateDocument, then Append(engine.Load(...)) of
 * a file written to the temp folder. Most tests then check the page count, the page bounds or the
 * text the ALT writer records for the page. The DrawingTests half instead paints SVG text into a
 * bitmap with PaintSvg and checks pixels. Each test writes its file under a fixed temp name,
 * overwriting the previous run's file.
 */
using System.Drawing;
using System.IO;
using System.Text;
using Dalronia.Core;
using Dalronia.Fonts.Callbacks;
using Dalronia.Publisher;
using Dalronia.Publisher.Xml.Alt;
using Xunit;

namespace Dalronia.Tests
{
    // The SVG input format: the engine's processor registered the way the licence module registers it, an SVG
    // file appended to a document and laid out as one page, whose drawing the ALT writer then records.
    public class SvgTests
    {
        [Fact]
        public void SvgShapesAreLaidOutOnAPageOfTheDrawingsSize()
        {
            string path = Path.Combine(Path.GetTempPath(), "svg-test.svg");
            File.WriteAllText(path, "<svg xmlns=\"http://www.w3.org/2000/svg\" width=\"200\" height=\"100\">"
                + "<rect x=\"10\" y=\"10\" width=\"80\" height=\"40\" fill=\"red\"/>"
                + "<circle cx=\"150\" cy=\"50\" r=\"30\" stroke=\"blue\" fill=\"none\"/></svg>");
            Security.Load(null);
            APEngine engine = new APEngine(false);
            // Bit 0x0004 enables the SVG format. As in every test here, it is configured before
            // any file is loaded.
            PipelineConfigurator.Configure(engine, 0x0004);
            // The document is disposed when the using block ends, so every write and assertion on
            // it stays inside the block.
            using (PublishDocument document = engine.CreateDocument(new PublisherSection()))
            {
                document.Append(engine.Load(path, TransformSourceKind.Xml));
                // The whole SVG file is laid out as a single page, however many shapes it holds.
                Assert.Equal(1, document.PageCount);
                // 200 x 100 pixels at 96 per inch are 150 x 75 points; SVG's y runs down, the page's up.
                Assert.Equal(150f, document.GetPageBounds(0).Width);
                Assert.Equal(75f, document.GetPageBounds(0).Height);
                MemoryStream alt = new MemoryStream();
                new AltWriter(document.Document).Save(alt, new Log(), 72);
                string page = Encoding.UTF8.GetString(alt.ToArray());
                // For the rect, x 10 and width 80 pixels become 7.5 and 67.5 points. Its top, y
                // 10, becomes 75 - 7.5 = 67.5, and its bottom, y 50, becomes 75 - 37.5 = 37.5.
                Assert.Contains("<path path-data=\"M 7.5,67.5 L 67.5,67.5 L 67.5,37.5 L 7.5,37.5 Z\" fill=\"sRGB(1,0,0)\" />", page);
                // The circle is recorded as an R command with centre and radius. cx 150 becomes
                // 112.5 and cy 50 becomes 75 - 37.5 = 37.5, with r 30 becoming 22.5. fill="none"
                // leaves no fill attribute, so stroke follows path-data directly.
                Assert.Contains("<path path-data=\"R 112.5,37.5 22.5\" stroke=\"sRGB(0,0,1)\"", page);
            }
        }

        [Fact]
        public void SvgzIsUnpackedAndLaidOutAsSvg()
        {
            string path = Path.Combine(Path.GetTempPath(), "svgz-test.svgz");
            // Disposing the GZipStream writes the gzip trailer and closes the file before the
            // engine reads it. Loading it still open would see a truncated stream.
            using (Stream gzip = new System.IO.Compression.GZipStream(File.Create(path), System.IO.Compression.CompressionMode.Compress))
            {
                byte[] svg = Encoding.UTF8.GetBytes("<svg xmlns=\"http://www.w3.org/2000/svg\" width=\"200\" height=\"100\"><rect width=\"80\" height=\"40\"/></svg>");
                gzip.Write(svg, 0, svg.Length);
            }
            Security.Load(null);
            APEngine engine = new APEngine(false);
            PipelineConfigurator.Configure(engine, 0x0004);
            using (PublishDocument document = engine.CreateDocument(new PublisherSection()))
            {
                // The SVGZ format (bit 0x0004 with SVG) unpacks the file and hands it on to the SVG format.
                document.Append(engine.Load(path, TransformSourceKind.SVGZ));
                // A width of 150 points equals the plain-SVG test's, so the unpacked
                // 200-pixel-wide drawing was laid out the same way.
                Assert.Equal(1, document.PageCount);
                Assert.Equal(150f, document.GetPageBounds(0).Width);
            }
        }

        [Fact]
        public void SvgTextIsLaidOutInAFontOfThePublishersFontFolder()
        {
            string folder = Path.Combine(Path.GetTempPath(), "svg-fonts");
            Directory.CreateDirectory(folder);
            // This copies the font from a fixed system path, so the test needs DejaVu Sans
            // installed there. Overwriting with true lets reruns succeed.
            File.Copy("/usr/share/fonts/truetype/dejavu/DejaVuSans.ttf", Path.Combine(folder, "DejaVuSans.ttf"), true);
            string path = Path.Combine(Path.GetTempPath(), "svg-text-test.svg");
            File.WriteAllText(path, "<svg xmlns=\"http://www.w3.org/2000/svg\" width=\"200\" height=\"100\">"
                + "<text x=\"10\" y=\"50\" font-family=\"DejaVu Sans\" font-size=\"20\">Hello</text></svg>");
            Security.Load(null);
            APEngine engine = new APEngine(false);
            PipelineConfigurator.Configure(engine, 0x0004);
            // The font folder joins the processor's pipeline after Configure and before the
            // document is created and the file loaded.
            engine.Processor.Pipeline.AddFolder(FontFolder.Create(folder, engine.Processor.InputOptions, engine.Processor.Pipeline));
            using (PublishDocument document = engine.CreateDocument(new PublisherSection()))
            {
                document.Append(engine.Load(path, TransformSourceKind.Xml));
                MemoryStream alt = new MemoryStream();
                new AltWriter(document.Document).Save(alt, new Log(), 72);
                string page = Encoding.UTF8.GetString(alt.ToArray());
                // At x 10, y 50 (the baseline) of 100 pixels: 7.5 and 37.5 points; 20 pixels are 15 points.
                // The glyphs are the font's (DejaVu Sans: H 43, e 72, l 79, o 82), not the characters.
                Assert.Contains("<text transform=\"1 0 0 1 7.5 37.5\" unicodes=\"Hello\" glyphs=\"43;72;79:2;82\"", page);
                // An em of 15 is the 20-pixel font size in points. Text without a fill attribute
                // is recorded with black fill.
                Assert.Contains("em=\"15\" fill=\"(0,0,0)\"", page);
                // The font used by the text is written as a page resource, which the text refers
                // to.
                Assert.Contains("<font id=\"Font1\">", page);
            }
        }

        [Fact]
        public void SvgPatternHrefLoopStopsAtAPatternAlreadyFollowed()
        {
            string path = Path.Combine(Path.GetTempPath(), "svg-pattern-loop-test.svg");
            // Pattern p links to itself. Patterns q and r link to each other, so following q's
            // href leads to r and r's would lead back to q.
            File.WriteAllText(path, "<svg xmlns='http://www.w3.org/2000/svg' xmlns:xlink='http://www.w3.org/1999/xlink' width='100' height='100'><defs>"
                + "<pattern id='p' xlink:href='#p' patternUnits='userSpaceOnUse' width='20' height='20'><rect width='10' height='10' fill='red'/></pattern>"
                + "<pattern id='q' xlink:href='#r' patternUnits='userSpaceOnUse' width='20' height='20'><rect width='10' height='10' fill='lime'/></pattern>"
                + "<pattern id='r' xlink:href='#q' patternUnits='userSpaceOnUse' width='20' height='20'><rect width='10' height='10' fill='blue'/></pattern></defs>"
                + "<rect width='100' height='50' fill='url(#p)'/><rect y='50' width='100' height='50' fill='url(#q)'/></svg>");
            Security.Load(null);
            APEngine engine = new APEngine(false);
            PipelineConfigurator.Configure(engine, 0x0004);
            using (PublishDocument document = engine.CreateDocument(new PublisherSection()))
            {
                document.Append(engine.Load(path, TransformSourceKind.Xml));
                MemoryStream alt = new MemoryStream();
                new AltWriter(document.Document).Save(alt, new Log(), 72);
                string page = Encoding.UTF8.GetString(alt.ToArray());
                // p's href names p itself, so p's own square is its tile. q's href leads to r, whose href
                // leads back to q: it is not followed, so q is painted with r's square.
                Assert.Contains("fill=\"sRGB(1,0,0)\"", page);
                Assert.Contains("fill=\"sRGB(0,0,1)\"", page);
                // Lime is q's own square, and it must not appear anywhere on the page.
                Assert.DoesNotContain("fill=\"sRGB(0,1,0)\"", page);
            }
        }

        [Fact]
        public void SvgGradientWithAnAnimateChildIsPaintedWithItsStops()
        {
            string path = Path.Combine(Path.GetTempPath(), "svg-gradient-animate-test.svg");
            // The animate element comes before the stops, so the gradient's stops are not simply
            // its first children.
            File.WriteAllText(path, "<svg xmlns='http://www.w3.org/2000/svg' width='100' height='100'><defs>"
                + "<linearGradient id='g'><animate attributeName='x2' from='0' to='1' dur='1s'/><stop offset='0' stop-color='red'/><stop offset='1' stop-color='blue'/></linearGradient></defs>"
                + "<rect width='100' height='100' fill='url(#g)'/></svg>");
            Security.Load(null);
            APEngine engine = new APEngine(false);
            PipelineConfigurator.Configure(engine, 0x0004);
            using (PublishDocument document = engine.CreateDocument(new PublisherSection()))
            {
                document.Append(engine.Load(path, TransformSourceKind.Xml));
                MemoryStream alt = new MemoryStream();
                new AltWriter(document.Document).Save(alt, new Log(), 72);
                string page = Encoding.UTF8.GetString(alt.ToArray());
                // The animate child is not a stop: the gradient runs from the red stop to the blue one.
                Assert.Contains("stops=\"0 sRGB(1,0,0) sRGB(1,0,0);1 sRGB(0,0,1) sRGB(0,0,1)\"", page);
            }
        }

        [Fact]
        public void SvgShapeFilledWithAGradientWithoutStopsIsNotFilled()
        {
            string path = Path.Combine(Path.GetTempPath(), "svg-gradient-no-stops-test.svg");
            // The gradient has no children at all, hence no stops.
            File.WriteAllText(path, "<svg xmlns='http://www.w3.org/2000/svg' width='100' height='100'><defs><linearGradient id='g'/></defs>"
                + "<rect width='100' height='100' fill='url(#g)' stroke='red'/></svg>");
            Security.Load(null);
            APEngine engine = new APEngine(false);
            PipelineConfigurator.Configure(engine, 0x0004);
            using (PublishDocument document = engine.CreateDocument(new PublisherSection()))
            {
                document.Append(engine.Load(path, TransformSourceKind.Xml));
                MemoryStream alt = new MemoryStream();
                new AltWriter(document.Document).Save(alt, new Log(), 72);
                string page = Encoding.UTF8.GetString(alt.ToArray());
                // A gradient without stops paints nothing: the square keeps its stroke and has no fill.
                Assert.Contains("<path path-data=\"M 0,75 L 75,75 L 75,0 L 0,0 Z\" stroke=\"sRGB(1,0,0)\"", page);
                // Not even an empty or default fill may appear anywhere on the page.
                Assert.DoesNotContain("fill=", page);
            }
        }

        [Fact]
        public void SvgGradientThatLinksToItselfIsLoaded()
        {
            string path = Path.Combine(Path.GetTempPath(), "svg-gradient-loop-test.svg");
            // The gradient links to itself, and its only child is an animate element, so neither
            // the link nor the children supply a stop.
            File.WriteAllText(path, "<svg xmlns='http://www.w3.org/2000/svg' xmlns:xlink='http://www.w3.org/1999/xlink' width='100' height='100'><defs>"
                + "<linearGradient id='g' xlink:href='#g'><animate attributeName='x2' from='0' to='1' dur='1s'/></linearGradient></defs>"
                + "<rect width='100' height='100' fill='url(#g)' stroke='red'/></svg>");
            Security.Load(null);
            APEngine engine = new APEngine(false);
            PipelineConfigurator.Configure(engine, 0x0004);
            using (PublishDocument document = engine.CreateDocument(new PublisherSection()))
            {
                document.Append(engine.Load(path, TransformSourceKind.Xml));
                MemoryStream alt = new MemoryStream();
                new AltWriter(document.Document).Save(alt, new Log(), 72);
                string page = Encoding.UTF8.GetString(alt.ToArray());
                // The href names g itself, so g takes nothing from it and, having no stops, paints nothing.
                Assert.Contains("<path path-data=\"M 0,75 L 75,75 L 75,0 L 0,0 Z\" stroke=\"sRGB(1,0,0)\"", page);
                Assert.DoesNotContain("fill=", page);
            }
        }
    }

    public partial class DrawingTests
    {
        // A pattern whose href names itself takes nothing from the link, and the shape filled
        // with it is painted with its tile.
        [Fact]
        public void SvgPatternThatLinksToItselfIsPainted()
        {
            Bitmap bitmap = null;
            // Painting runs on its own thread so that a self-referencing pattern that never
            // finishes fails the Join timeout instead of hanging the test run.
            System.Threading.Thread paint = new System.Threading.Thread(() => bitmap = PaintSvg("<svg xmlns='http://www.w3.org/2000/svg' xmlns:xlink='http://www.w3.org/1999/xlink' width='100' height='100'><defs>"
                + "<pattern id='p' xlink:href='#p' patternUnits='userSpaceOnUse' width='20' height='20'><rect width='10' height='10' fill='#ff0000'/></pattern></defs>"
                + "<rect width='100' height='100' fill='url(#p)'/></svg>"));
            paint.Start();
            // Join returns false if painting has not finished within 30 seconds.
            Assert.True(paint.Join(30000));
            using (bitmap)
            {
                // The test expects point 5,5 to lie in the tile's 10 by 10 red square.
                Assert.Equal(Color.Red.ToArgb(), bitmap.GetPixel(5, 5).ToArgb());
                // The test expects point 15,15 to fall in the 20 by 20 tile's uncovered quarter,
                // where the white background shows.
                Assert.Equal(Color.White.ToArgb(), bitmap.GetPixel(15, 15).ToArgb());
            }
        }

        // A pattern that takes its square from the pattern its href names paints that square once
        // on every shape filled with it: half opaque red stays half opaque on the second shape too.
        [Fact]
        public void SvgPatternTakingItsContentThroughHrefPaintsItOnceOnEveryShape()
        {
            // Pattern q has no size or content of its own and takes everything through its href to
            // p.
            using (Bitmap bitmap = PaintSvg("<svg xmlns='http://www.w3.org/2000/svg' xmlns:xlink='http://www.w3.org/1999/xlink' width='100' height='100'><defs>"
                + "<pattern id='p' patternUnits='userSpaceOnUse' width='20' height='20'><rect width='10' height='10' fill='#ff0000' fill-opacity='0.5'/></pattern>"
                + "<pattern id='q' xlink:href='#p'/></defs>"
                + "<rect width='100' height='40' fill='url(#q)'/><rect y='60' width='100' height='40' fill='url(#q)'/></svg>"))
            {
                // Pixel 5,65 lies in the second rect (y 60 to 100). Since 65 mod 20 = 5, it sits
                // at the same place in its tile as 5,5 does in the first rect.
                Color first = bitmap.GetPixel(5, 5), second = bitmap.GetPixel(5, 65);
                // Half-opaque red over white gives green near 255 × 0.5 ≈ 128. Painting the square
                // twice would give about 255 × 0.25 ≈ 64, outside the accepted 100 to 155 band.
                Assert.True(first.G > 100 && first.G < 155, first.ToString());
                // The second shape must match the first exactly, so the tile's content was not
                // applied again for it.
                Assert.Equal(first.ToArgb(), second.ToArgb());
            }
        }
    }
}
