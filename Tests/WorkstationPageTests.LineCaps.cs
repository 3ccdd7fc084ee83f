using System.Drawing;
using System.IO;
using Dalronia.Core;
using Dalronia.Drawing.Gradients;
using Dalronia.Publisher;
using Xunit;

namespace Dalronia.Tests
{
    public partial class WorkstationPageTests
    {
        [Fact]
        public void SquareLineCapIsDrawnSquareInTheImage()
        {
            // A thick line from x 20 to 80 with square caps: each cap is a square past the end, so the cap's corner
            // (14, 23) is painted, which a round cap leaves white.
            using (PublishDocument document = Publish(".svg", "<svg xmlns=\"http://www.w3.org/2000/svg\" width=\"100\" height=\"60\">"
                + "<line x1=\"20\" y1=\"30\" x2=\"80\" y2=\"30\" stroke=\"black\" stroke-width=\"20\" stroke-linecap=\"square\"/></svg>",
                TransformSourceKind.Xml, false))
            {
                MemoryStream png = new MemoryStream();
                new GdiPageRenderer(document.Document).Save(png, System.Drawing.Imaging.ImageFormat.Png, new Log(), 72);
                Bitmap bitmap = new Bitmap(png);
                Assert.Equal(Color.Black.ToArgb(), bitmap.GetPixel(14, 23).ToArgb());
                Assert.Equal(Color.White.ToArgb(), bitmap.GetPixel(8, 30).ToArgb());
            }
        }
    }
}
