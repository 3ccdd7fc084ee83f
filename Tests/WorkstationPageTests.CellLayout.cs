using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using Dalronia.Publisher;
using Xunit;

namespace Dalronia.Tests
{
    // HTML boxes: the background image layer of a block.
    public partial class WorkstationPageTests
    {
        [Fact]
        public void HtmlBackgroundImageTakesBothGivenSizes()
        {
            string image = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".png");
            using (Bitmap bitmap = new Bitmap(20, 10))
            {
                bitmap.Save(image, ImageFormat.Png);
            }
            string alt = Alt(".html", "<html><body style=\"font-family: 'DejaVu Sans'\"><div style=\"width: 200px; height: 200px; background-size: 40px 60px; "
                + "background-image: url(" + new System.Uri(image).AbsoluteUri + ")\">A</div></body></html>", TransformSourceKind.Html, 1);
            File.Delete(image);
            // The 15 x 7.5 pt image is tiled at 40 x 60 px (29.77 x 44.66 pt), its height not taken from its width.
            Assert.Contains("bbox=\"6 791.232 29.772 44.658\"", alt);
        }
    }
}
