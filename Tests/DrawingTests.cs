using System;
using System.Drawing;
using System.IO;
using System.Text;
using Dalronia.Core;
using Dalronia.Drawing;
using Dalronia.Drawing.Document;
using Dalronia.Drawing.Document.Faces;
using Dalronia.Drawing.Document.Rendering;
using Dalronia.Drawing.Document.Rendering.Images;
using Dalronia.Drawing.Document.Vml;
using Dalronia.Drawing.Fonts;
using Dalronia.SVG;
using Xunit;
using Rectangle2 = Dalronia.Core.Rectangle2;

namespace Dalronia.Tests
{
    // An SVG drawing as a graphic inside a document: the importer registry finds the SVG format for
    // the source, the drawing becomes a one-page image, and that page is placed on a page of the
    // GDI+ writer, which turns SVG's top-down y axis into the page's bottom-up space and back. The
    // stroke is drawn with a pen whose brush must outlive it under libgdiplus; a shape without a
    // stroke attribute gets no outline; dashes keep their length in page units.
    public partial class DrawingTests
    {
        // The settings root the writers read: the font, svg and page sections.
        private class Settings : ConfigNode
        {
            private readonly FontConfig fonts = new FontConfig();
            private readonly SvgOptions svg;
            private readonly PageSetup page = new PageSetup();
            private readonly Dalronia.Drawing.Document.AltXml.AltOutputSettings alt = new Dalronia.Drawing.Document.AltXml.AltOutputSettings();

            public Settings()
            {
                svg = new SvgOptions(fonts);
            }

            public override ConfigNode GetChild(string name)
            {
                switch (name)
                {
                    case "font": return fonts;
                    case "svg": return svg;
                    case "page": return page;
                    case "alt-output": return alt;
                }
                return null;
            }

            protected override void Load(ConfigElement element) { }

            protected override void Save(ConfigElement element) { }
        }

        // Places the image's page on a 100 by 100 TIFF page and replays that page as the writer
        // does (behind the licence check, without the badge).
        private static Bitmap PaintOnTiffPage(TiffDocument document, Dalronia.Drawing.Document.Image image, ProgressTracker tracker)
        {
            PageBase page = document.AddPage(new Rectangle2(0, 0, 100, 100));
            ContentWriter writer = page[new OutlineLevel()];
            writer.Begin();
            image[0].Paint(page, page.Bounds, writer, tracker);
            writer.End();

            Bitmap bitmap = new Bitmap(100, 100);
            using (Graphics graphics = Graphics.FromImage(bitmap))
            {
                graphics.Clear(Color.White);
                foreach (ContentRecorder level in page.LevelValues)
                    level.Render(graphics, new AffineMatrix(), new VisibilityOptions());
                graphics.Flush();
            }
            return bitmap;
        }

        [Fact]
        public void SvgGraphicIsFilledAndStrokedOnATiffPageTopDown()
        {
            ProgressTracker tracker = new ProgressTracker();
            TiffDocument document = new TiffDocument(new FontProvider(null, tracker, new Settings()), new DocumentMerger(), "TIFF");
            ImageImporterRegistry registry = new ImageImporterRegistry();
            registry.Register(new SvgFormat());
            string svg = "<svg xmlns='http://www.w3.org/2000/svg' width='100' height='100'>"
                + "<rect x='10' y='10' width='80' height='30' fill='#ff0000' stroke='#0000ff' stroke-width='6'/>"
                + "<rect x='10' y='60' width='80' height='30' fill='#00ff00'/>"
                + "<line x1='0' y1='97' x2='100' y2='97' stroke='#0000ff' stroke-width='4' stroke-dasharray='10,10'/></svg>";
            Source source = Source.Create(new MemoryStream(Encoding.UTF8.GetBytes(svg)), "file:///drawing.svg");

            Dalronia.Drawing.Document.Image image = registry.Import(source, document);
            Assert.IsType<SvgImage>(image);

            using (Bitmap bitmap = PaintOnTiffPage(document, image, tracker))
            {
                Assert.Equal(Color.Red.ToArgb(), bitmap.GetPixel(50, 25).ToArgb());
                Assert.Equal(Color.Blue.ToArgb(), bitmap.GetPixel(50, 40).ToArgb());
                Assert.Equal(Color.Blue.ToArgb(), bitmap.GetPixel(10, 25).ToArgb());
                Assert.Equal(Color.White.ToArgb(), bitmap.GetPixel(50, 50).ToArgb());
                // No stroke attribute: SVG's initial stroke is none, so no outline runs along the edge.
                Assert.Equal(Color.Lime.ToArgb(), bitmap.GetPixel(10, 75).ToArgb());
                Assert.Equal(Color.White.ToArgb(), bitmap.GetPixel(9, 75).ToArgb());
                // Dashes are 10 long whatever the pen's width (GDI+ counts them in pen widths).
                Assert.Equal(Color.Blue.ToArgb(), bitmap.GetPixel(5, 97).ToArgb());
                Assert.Equal(Color.White.ToArgb(), bitmap.GetPixel(15, 97).ToArgb());
                Assert.Equal(Color.Blue.ToArgb(), bitmap.GetPixel(25, 97).ToArgb());
            }
        }

        // A VML group (the drawings of Word documents) read by the VML format: the shapes are
        // placed by their style's left/top/width/height in the group's coordinate space, top down.
        [Fact]
        public void VmlGroupIsDrawnOnATiffPageTopDown()
        {
            ProgressTracker tracker = new ProgressTracker();
            TiffDocument document = new TiffDocument(new FontProvider(null, tracker, new Settings()), new DocumentMerger(), "TIFF");
            string vml = "<v:group xmlns:v='urn:schemas-microsoft-com:vml' style='width:100;height:100' coordsize='100,100'>"
                + "<v:rect style='position:absolute;left:10;top:10;width:80;height:30' fillcolor='red' stroked='f'/>"
                + "<v:rect style='position:absolute;left:10;top:60;width:80;height:30' fillcolor='blue' stroked='f'/></v:group>";
            Source source = Source.Create(new MemoryStream(Encoding.UTF8.GetBytes(vml)), "file:///drawing.vml");

            Dalronia.Drawing.Document.Image image = new VmlImageFormat().CreateThumbnail(source, document);
            Assert.IsType<VmlImage>(image);

            // The image's page is the group's box (its 100 by 100 coordinate space), scaled onto the TIFF page.
            using (Bitmap bitmap = PaintOnTiffPage(document, image, tracker))
            {
                Assert.Equal(Color.Red.ToArgb(), bitmap.GetPixel(50, 20).ToArgb());
                Assert.Equal(Color.White.ToArgb(), bitmap.GetPixel(50, 50).ToArgb());
                Assert.Equal(Color.Blue.ToArgb(), bitmap.GetPixel(50, 75).ToArgb());
            }
        }

        // A bitmap (PNG) as a graphic: the GDI+ importer that the importer registry holds from the
        // start reads it, and the TIFF page draws it upright (its top row at the top of the box).
        [Fact]
        public void BitmapGraphicIsDrawnUprightOnATiffPage()
        {
            ProgressTracker tracker = new ProgressTracker();
            TiffDocument document = new TiffDocument(new FontProvider(null, tracker, new Settings()), new DocumentMerger(), "TIFF");
            MemoryStream png = new MemoryStream();
            using (Bitmap picture = new Bitmap(4, 4))
            {
                using (Graphics graphics = Graphics.FromImage(picture))
                {
                    graphics.Clear(Color.Red);
                    graphics.FillRectangle(Brushes.Blue, 0, 2, 4, 2);
                }
                picture.Save(png, System.Drawing.Imaging.ImageFormat.Png);
            }
            png.Position = 0;

            Dalronia.Drawing.Document.Image image = ImageImporterRegistry.Instance.Import(Source.Create(png, "file:///picture.png"), document);
            Assert.IsType<StreamImage>(image);

            using (Bitmap bitmap = PaintOnTiffPage(document, image, tracker))
            {
                Assert.Equal(Color.Red.ToArgb(), bitmap.GetPixel(50, 20).ToArgb());
                Assert.Equal(Color.Blue.ToArgb(), bitmap.GetPixel(50, 80).ToArgb());
            }
        }

        // An SVG linear gradient on the GDI+ page: the stops at 0 and 1 become a GDI+ blend that
        // ends exactly at 1, and the colour runs from the first stop to the last across the shape.
        [Fact]
        public void SvgLinearGradientRunsAcrossTheShape()
        {
            ProgressTracker tracker = new ProgressTracker();
            TiffDocument document = new TiffDocument(new FontProvider(null, tracker, new Settings()), new DocumentMerger(), "TIFF");
            string svg = "<svg xmlns='http://www.w3.org/2000/svg' width='100' height='100'><defs><linearGradient id='g'>"
                + "<stop offset='0' stop-color='#ff0000'/><stop offset='1' stop-color='#0000ff'/></linearGradient></defs>"
                + "<rect x='0' y='0' width='100' height='50' fill='url(#g)'/></svg>";
            Source source = Source.Create(new MemoryStream(Encoding.UTF8.GetBytes(svg)), "file:///gradient.svg");

            using (Bitmap bitmap = PaintOnTiffPage(document, new SvgFormat().CreateThumbnail(source, document), tracker))
            {
                Color left = bitmap.GetPixel(1, 25), middle = bitmap.GetPixel(50, 25), right = bitmap.GetPixel(98, 25);
                Assert.True(left.R > 240 && left.B < 15, left.ToString());
                Assert.True(right.B > 240 && right.R < 15, right.ToString());
                Assert.True(Math.Abs(middle.R - 128) < 20 && Math.Abs(middle.B - 128) < 20, middle.ToString());
                Assert.Equal(Color.White.ToArgb(), bitmap.GetPixel(50, 75).ToArgb());
            }
        }

        // The ALT output (the XML page description): a path is written with the fill and stroke
        // colours set on the page's writer.
        [Fact]
        public void AltOutputWritesAPathWithItsFillAndStroke()
        {
            Dalronia.Drawing.Document.AltXml.AltDocument document = new Dalronia.Drawing.Document.AltXml.AltDocument(
                new FontProvider(null, new ProgressTracker(), new Settings()), new DocumentMerger());
            document.SetOutput("alt");
            PageBase page = document.AddPage(new Rectangle2(0, 0, 100, 100));
            ContentWriter writer = page[new OutlineLevel()];
            writer.Begin();
            writer.SetFillColor(new Dalronia.Drawing.Colors.RgbColor(1, 0, 0));
            writer.SetStrokeColor(new Dalronia.Drawing.Colors.RgbColor(0, 0, 1));
            writer.AddRectangle(10, 20, 30, 40);
            writer.PaintPath(PageFlags.Fill | PageFlags.Stroke);
            writer.End();

            MemoryStream output = new MemoryStream();
            document.Save(output, "page.alt", null, false);
            string xml = Encoding.UTF8.GetString(output.ToArray());
            Assert.Contains("<page id=\"page_0\" media-box=\"0 0 100 100\">", xml);
            Assert.Contains("<path fill=\"RGB(FF,00,00)\" stroke=\"RGB(00,00,FF)\" path=\"r 10 20 30 40\" />", xml);
        }

        // An SVG marker is drawn as a page of its own, placed at the end of the line and scaled by
        // the stroke width (a 10 by 10 marker on a line 2 wide covers 20 by 20); a symbol is a page
        // of its own too, its viewBox scaled onto the box of the use that draws it.
        [Fact]
        public void SvgMarkerAndSymbolArePlacedAsPagesOfTheirOwn()
        {
            ProgressTracker tracker = new ProgressTracker();
            TiffDocument document = new TiffDocument(new FontProvider(null, tracker, new Settings()), new DocumentMerger(), "TIFF");
            string svg = "<svg xmlns='http://www.w3.org/2000/svg' xmlns:xlink='http://www.w3.org/1999/xlink' width='100' height='100'><defs>"
                + "<marker id='m' markerWidth='10' markerHeight='10' refX='5' refY='5'><rect width='10' height='10' fill='#ff0000'/></marker></defs>"
                + "<symbol id='s' viewBox='0 0 10 10'><rect width='10' height='5' fill='#ff0000'/></symbol>"
                + "<line x1='10' y1='50' x2='70' y2='50' stroke='#0000ff' stroke-width='2' marker-end='url(#m)'/>"
                + "<use xlink:href='#s' x='10' y='70' width='20' height='20'/></svg>";
            Source source = Source.Create(new MemoryStream(Encoding.UTF8.GetBytes(svg)), "file:///marker.svg");

            using (Bitmap bitmap = PaintOnTiffPage(document, new SvgFormat().CreateThumbnail(source, document), tracker))
            {
                Assert.Equal(Color.Blue.ToArgb(), bitmap.GetPixel(30, 50).ToArgb());
                Assert.Equal(Color.Red.ToArgb(), bitmap.GetPixel(75, 43).ToArgb());
                Assert.Equal(Color.Red.ToArgb(), bitmap.GetPixel(62, 57).ToArgb());
                Assert.Equal(Color.White.ToArgb(), bitmap.GetPixel(85, 50).ToArgb());
                Assert.Equal(Color.Red.ToArgb(), bitmap.GetPixel(20, 75).ToArgb());
                Assert.Equal(Color.White.ToArgb(), bitmap.GetPixel(20, 85).ToArgb());
            }
        }

        // End closes only the rules begun since Begin: a level that inherited its one rule from
        // the current level ends with none left, and a rule begun again over the same rule leaves
        // the earlier one open.
        [Fact]
        public void EndClosesOnlyTheRulesBegunSinceBegin()
        {
            Dalronia.Drawing.Document.Content.OptionalContentGroup layer = new Dalronia.Drawing.Document.Content.OptionalContentGroup("layer", true, true);
            SaveAltPage("alt", writer =>
            {
                writer.BeginOptionalContent(layer);
                ContentWriter inner = writer.Parent[new OutlineLevel(1)];
                inner.Begin();
                Assert.Same(layer, inner.Operations.Peek());
                inner.End();
                Assert.Empty(inner.Operations);
                writer.Begin();
                writer.BeginOptionalContent(layer);
                writer.End();
                Assert.Single(writer.Operations);
                writer.EndOptionalContent(layer);
            });
        }
        // A restore with no saved state records a warning and keeps the current state usable:
        // the next path is drawn with it.
        [Fact]
        public void UnmatchedRestoreLeavesTheCurrentStateUsable()
        {
            ProgressTracker tracker = new ProgressTracker();
            tracker.WarningThreshold = double.PositiveInfinity;
            TiffDocument document = new TiffDocument(new FontProvider(null, tracker, new Settings()), new DocumentMerger(), "TIFF");
            PageBase page = document.AddPage(new Rectangle2(0, 0, 100, 100));
            ContentRecorder writer = (ContentRecorder)page[new OutlineLevel()];
            writer.Begin();
            writer.AddRectangle(10, 10, 20, 20);
            writer.RestoreState();
            writer.AddRectangle(40, 40, 20, 20);
            Assert.Equal(8, writer.State.Path.PointCount);
            writer.End();
        }
    }
}
