using System;
using System.Drawing;
using System.IO;
using System.Text;
using Dalronia.Core;
using Dalronia.Drawing;
using Dalronia.Drawing.Document;
using Dalronia.Drawing.Document.Rendering;
using Dalronia.SVG;
using Xunit;
using Rectangle2 = Dalronia.Core.Rectangle2;

namespace Dalronia.Tests
{
    public partial class DrawingTests
    {
        // An SVG gradient running from top to bottom on the GDI+ page: the colour changes down the
        // shape and stays the same across it.
        [Fact]
        public void SvgVerticalLinearGradientRunsFromTopToBottom()
        {
            ProgressTracker tracker = new ProgressTracker();
            TiffDocument document = new TiffDocument(new FontProvider(null, tracker, new Settings()), new DocumentMerger(), "TIFF");
            string svg = "<svg xmlns='http://www.w3.org/2000/svg' width='100' height='100'><defs><linearGradient id='g' x2='0' y2='1'>"
                + "<stop offset='0' stop-color='#ff0000'/><stop offset='1' stop-color='#0000ff'/></linearGradient></defs>"
                + "<rect x='0' y='0' width='100' height='100' fill='url(#g)'/></svg>";
            Source source = Source.Create(new MemoryStream(Encoding.UTF8.GetBytes(svg)), "file:///gradient.svg");

            using (Bitmap bitmap = PaintOnTiffPage(document, new SvgFormat().CreateThumbnail(source, document), tracker))
            {
                Color top = bitmap.GetPixel(50, 2), bottom = bitmap.GetPixel(50, 97), left = bitmap.GetPixel(2, 50), right = bitmap.GetPixel(97, 50);
                Assert.True(top.R > 240 && top.B < 15, top.ToString());
                Assert.True(bottom.B > 240 && bottom.R < 15, bottom.ToString());
                Assert.True(Math.Abs(left.R - right.R) <= 2 && Math.Abs(left.B - right.B) <= 2, left + " " + right);
            }
        }

        // A radial gradient with no spreadMethod of its own takes the referenced gradient's
        // repeat: 30 units from the centre of a 25 unit radius is back near the first stop.
        [Fact]
        public void SvgRadialGradientInheritsTheReferencedSpreadMethod()
        {
            ProgressTracker tracker = new ProgressTracker();
            TiffDocument document = new TiffDocument(new FontProvider(null, tracker, new Settings()), new DocumentMerger(), "TIFF");
            string svg = "<svg xmlns='http://www.w3.org/2000/svg' xmlns:xlink='http://www.w3.org/1999/xlink' width='100' height='100'><defs>"
                + "<radialGradient id='a' spreadMethod='repeat'/><radialGradient id='g' xlink:href='#a' r='0.25'>"
                + "<stop offset='0' stop-color='#ff0000'/><stop offset='1' stop-color='#0000ff'/></radialGradient></defs>"
                + "<rect x='0' y='0' width='100' height='100' fill='url(#g)'/></svg>";
            Source source = Source.Create(new MemoryStream(Encoding.UTF8.GetBytes(svg)), "file:///gradient.svg");

            using (Bitmap bitmap = PaintOnTiffPage(document, new SvgFormat().CreateThumbnail(source, document), tracker))
            {
                Color repeated = bitmap.GetPixel(80, 50);
                Assert.True(repeated.R > 150 && repeated.B < 100, repeated.ToString());
            }
        }

        // Draws on one page of an ALT document and saves it in the given output format.
        private static string SaveAltPage(string format, Action<ContentWriter> draw)
        {
            Dalronia.Drawing.Document.AltXml.AltDocument document = new Dalronia.Drawing.Document.AltXml.AltDocument(new FontProvider(null, new ProgressTracker(), new Settings()), new DocumentMerger());
            document.SetOutput(format);
            PageBase page = document.AddPage(new Rectangle2(0, 0, 100, 100));
            ContentWriter writer = page[new OutlineLevel()];
            writer.Begin();
            writer.SetFillColor(new Dalronia.Drawing.Colors.RgbColor(1, 0, 0));
            writer.SetStrokeColor(new Dalronia.Drawing.Colors.RgbColor(0, 0, 1));
            draw(writer);
            writer.End();
            MemoryStream output = new MemoryStream();
            document.Save(output, "page." + format, null, false);
            return Encoding.UTF8.GetString(output.ToArray());
        }

        // A transform set after a path was drawn in the same saved state applies to what follows
        // only: the earlier path stays outside the group that carries the matrix.
        [Fact]
        public void AltOutputLeavesAPathDrawnBeforeATransformUntransformed()
        {
            string xml = SaveAltPage("alt", writer =>
            {
                writer.SaveState();
                writer.AddRectangle(10, 20, 30, 40);
                writer.PaintPath(PageFlags.Fill);
                writer.ConcatMatrix(new AffineMatrix(2, 0, 0, 2, 0, 0));
                writer.AddRectangle(1, 2, 3, 4);
                writer.PaintPath(PageFlags.Fill);
                writer.RestoreState();
            });
            int group = xml.IndexOf("<group transform=\"2 0 0 2 0 0\">");
            Assert.True(group > 0, xml);
            Assert.True(xml.IndexOf("path=\"r 10 20 30 40\"") < group, xml);
            Assert.True(xml.IndexOf("path=\"r 1 2 3 4\"") > group, xml);
        }

        // The PDF output of an ALT document writes every point of a polyline, and the shapes after
        // it keep their own coordinates.
        [Fact]
        public void AltPdfOutputWritesEveryPointOfAPolyline()
        {
            string pdf = SaveAltPage("pdf", writer =>
            {
                writer.MoveTo(5, 5);
                writer.PolyLine(10, 10, 20, 5, 30, 10);
                writer.PaintPath(PageFlags.Stroke);
                writer.AddRectangle(40, 50, 6, 7);
                writer.PaintPath(PageFlags.Fill);
            });
            Assert.Contains("5 5 m\n10 10 l\n20 5 l\n30 10 l\nS\n", pdf);
            Assert.Contains("40 50 6 7 re\nf\n", pdf);
        }
    

        // Two paths stroked, and two filled, with one repeating gradient get a shading each, fitted
        // to their own bounds, in the PDF output of an ALT document.
        [Fact]
        public void AltPdfOutputFitsASharedGradientToEachPath()
        {
            Dalronia.Drawing.Colors.GradientFill gradient = new Dalronia.Drawing.Colors.GradientFill(new Dalronia.Drawing.Colors.GradientFill.GradientGeometry(
                new Dalronia.Core.Point(0, 0), new Dalronia.Drawing.Colors.RgbColor(1, 0, 0), new Dalronia.Core.Point(10, 0), new Dalronia.Drawing.Colors.RgbColor(0, 0, 1),
                Dalronia.Drawing.Colors.GradientFill.GradientKind.Repeat, null), 1);
            string pdf = SaveAltPage("pdf", writer =>
            {
                writer.SetStrokeColor(gradient);
                writer.AddRectangle(0, 0, 20, 10);
                writer.PaintPath(PageFlags.Stroke);
                writer.AddRectangle(0, 50, 90, 10);
                writer.PaintPath(PageFlags.Stroke);
                writer.SetFillColor(gradient);
                writer.AddRectangle(0, 20, 30, 10);
                writer.PaintPath(PageFlags.Fill);
                writer.AddRectangle(0, 70, 60, 10);
                writer.PaintPath(PageFlags.Fill);
            });
            Assert.Contains("/Coords [0 0 20 0 ]", pdf);
            Assert.Contains("/Coords [0 0 90 0 ]", pdf);
            Assert.Contains("/Coords [0 0 30 0 ]", pdf);
            Assert.Contains("/Coords [0 0 60 0 ]", pdf);
        }
        // A layer placed on a page is referenced there through its recorder's cache entry. When
        // the page lets go of it, the recorder's entry goes, and the layer keeps its own entry and
        // its content.
        [Fact]
        public void ReleasingAPlacedLayerDropsOnlyItsRecordersEntry()
        {
            Dalronia.Drawing.Document.AltXml.AltDocument document = new Dalronia.Drawing.Document.AltXml.AltDocument(new FontProvider(null, new ProgressTracker(), new Settings()), new DocumentMerger());
            Dalronia.Drawing.Document.AltXml.AltLayer layer = (Dalronia.Drawing.Document.AltXml.AltLayer)document.CreatePage(new Rectangle2(0, 0, 10, 10));
            Dalronia.Drawing.Document.AltXml.AltGraphicsRecorder recorder = (Dalronia.Drawing.Document.AltXml.AltGraphicsRecorder)layer[new OutlineLevel()];
            Dalronia.Drawing.Document.AltXml.Resources.ImageEntry layerEntry = document.resources[layer];
            PageBase page = document.AddPage(new Rectangle2(0, 0, 100, 100));
            Dalronia.Drawing.Document.AltXml.Resources.ImageEntry entry = document.resources[recorder];
            page.AddPosition(layer, new Rectangle2(10, 10, 20, 20), null);
            ((IDisposable)page).Dispose();

            Assert.NotSame(entry, document.resources[recorder]);
            Assert.Same(layerEntry, document.resources[layer]);
            Assert.Single(layer.LevelValues);
        }
    }
}
