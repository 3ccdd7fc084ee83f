using System.Drawing;
using Dalronia.Drawing;
using Dalronia.Drawing.Colors;
using Dalronia.Drawing.Document;
using Dalronia.Drawing.Document.Rendering;
using Xunit;
using Rectangle2 = Dalronia.Core.Rectangle2;

namespace Dalronia.Tests
{
    // The GDI+ writer (TiffDocument, the TIFF and preview output): a page records what is drawn on
    // it and replays it onto a Graphics, turning the bottom-up page space into top-down pixels.
    public class OutputTests
    {
        [Fact]
        public void TiffPageReplaysItsDrawingBottomUp()
        {
            TiffDocument document = new TiffDocument(null, new DocumentMerger(), "TIFF");
            PageBase page = document.AddPage(new Rectangle2(0, 0, 100, 100));
            ContentRecorder recorder = (ContentRecorder)page[new OutlineLevel()];
            recorder.SetFillColor(new RgbColor(1, 0, 0));
            recorder.AddRectangle(0, 0, 100, 40);
            recorder.PaintPath(PageFlags.Fill);

            using (Bitmap bitmap = new Bitmap(100, 100))
            using (Graphics graphics = Graphics.FromImage(bitmap))
            {
                graphics.Clear(Color.White);
                recorder.Render(graphics, new AffineMatrix(), new VisibilityOptions());
                graphics.Flush();

                Assert.Equal(Color.Red.ToArgb(), bitmap.GetPixel(50, 80).ToArgb());
                Assert.Equal(Color.White.ToArgb(), bitmap.GetPixel(50, 20).ToArgb());
            }
        }
    }
}
