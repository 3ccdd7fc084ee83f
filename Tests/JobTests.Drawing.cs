using System.Drawing;
using System.IO;
using System.Text;
using Dalronia.Core;
using Dalronia.Drawing;
using Dalronia.Drawing.Document;
using Dalronia.Drawing.Document.Faces;
using Dalronia.Drawing.Document.Rendering;
using Xunit;
using Rectangle2 = Dalronia.Core.Rectangle2;

namespace Dalronia.Tests
{
    // Strokes and numbers as the GDI+ and ALT PDF writers take them.
    public partial class JobTests
    {
        // Strokes on a page of the GDI+ (TIFF) writer: a dashed line, then a line after the dash
        // array that holds only an offset (the one-zero array that ends dashing, as MathML's
        // dashed table lines use it), drawn solid, then a dashed line again.
        [Fact]
        public void DashArrayOfOnlyAnOffsetDrawsASolidLineOnAGdiPage()
        {
            TiffDocument document = (TiffDocument)Writer("TIFF");
            PageBase page = document.AddPage(new Rectangle2(0, 0, 100, 100));
            ContentWriter writer = page[new OutlineLevel()];
            writer.Begin();
            // PageFlags.Left strokes the path.
            writer.SetStrokeColor(new Dalronia.Drawing.Colors.RgbColor(0, 0, 0)).SetLineWidth(4);
            writer.SetDashPattern(new double[] { 6, 6, 0 }).MoveTo(10, 20).LineTo(90, 20).PaintPath(PageFlags.Left);
            writer.SetDashPattern(new double[1]).MoveTo(10, 50).LineTo(90, 50).PaintPath(PageFlags.Left);
            writer.SetDashPattern(new double[] { 6, 6, 0 }).MoveTo(10, 80).LineTo(90, 80).PaintPath(PageFlags.Left);
            writer.End();

            using (Bitmap bitmap = new Bitmap(100, 100))
            {
                using (Graphics graphics = Graphics.FromImage(bitmap))
                {
                    graphics.Clear(Color.White);
                    foreach (ContentRecorder level in page.LevelValues)
                        level.Render(graphics, new AffineMatrix(), new VisibilityOptions());
                    graphics.Flush();
                }
                Assert.Equal(0, Gaps(bitmap, 50));
                Assert.True(Gaps(bitmap, 20) > 2);
                Assert.True(Gaps(bitmap, 80) > 2);
            }
        }

        // The white pixels of a row between x 15 and 85.
        private static int Gaps(Bitmap bitmap, int y)
        {
            int count = 0;
            for (int x = 15; x < 85; x++)
                if (bitmap.GetPixel(x, y).ToArgb() == Color.White.ToArgb()) count++;
            return count;
        }

        // The ALT writer's PDF output writes each coordinate with four decimals, a fraction under
        // a tenth included.
        [Fact]
        public void AltPdfOutputKeepsSmallFractionsOfCoordinates()
        {
            Dalronia.Drawing.Document.AltXml.AltDocument document = new Dalronia.Drawing.Document.AltXml.AltDocument(
                new FontProvider(null, new ProgressTracker(), new Settings()), new DocumentMerger());
            document.SetOutput("pdf");
            PageBase page = document.AddPage(new Rectangle2(0, 0, 100, 100));
            ContentWriter writer = page[new OutlineLevel()];
            writer.Begin();
            writer.SetFillColor(new Dalronia.Drawing.Colors.RgbColor(1, 0, 0));
            writer.AddRectangle(10.05, 20.5, 30, 40);
            writer.PaintPath(PageFlags.Fill);
            writer.End();

            MemoryStream output = new MemoryStream();
            document.Save(output, "page.pdf", null, false);
            string pdf = Encoding.ASCII.GetString(output.ToArray());
            Assert.Contains("10.0500 20.5000 30 40 re", pdf);
        }
    }
}
