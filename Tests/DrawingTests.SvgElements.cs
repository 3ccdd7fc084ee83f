using System.Drawing;
using System.IO;
using System.Text;
using Dalronia.Core;
using Dalronia.Drawing;
using Dalronia.Drawing.Document;
using Dalronia.Drawing.Document.Faces;
using Dalronia.Drawing.Document.Rendering;
using Dalronia.Drawing.Fonts;
using Dalronia.SVG;
using Xunit;

namespace Dalronia.Tests
{
    public partial class DrawingTests
    {
        private static Bitmap PaintSvg(string svg)
        {
            ProgressTracker tracker = new ProgressTracker();
            TiffDocument document = new TiffDocument(new FontProvider(null, tracker, new Settings()), new DocumentMerger(), "TIFF");
            Source source = Source.Create(new MemoryStream(Encoding.UTF8.GetBytes(svg)), "file:///drawing.svg");
            return PaintOnTiffPage(document, new SvgFormat().CreateThumbnail(source, document), tracker);
        }

        // A pattern's viewBox scales its content onto the pattern tile: a 5 by 5 square in a
        // 10 by 10 viewBox fills the top-left quarter of each 20 by 20 tile.
        [Fact]
        public void SvgPatternContentIsScaledByItsViewBox()
        {
            using (Bitmap bitmap = PaintSvg("<svg xmlns='http://www.w3.org/2000/svg' width='100' height='100'><defs>"
                + "<pattern id='p' patternUnits='userSpaceOnUse' width='20' height='20' viewBox='0 0 10 10'><rect width='5' height='5' fill='#ff0000'/></pattern></defs>"
                + "<rect width='100' height='100' fill='url(#p)'/></svg>"))
            {
                Assert.Equal(Color.Red.ToArgb(), bitmap.GetPixel(8, 8).ToArgb());
                Assert.Equal(Color.Red.ToArgb(), bitmap.GetPixel(28, 48).ToArgb());
                Assert.Equal(Color.White.ToArgb(), bitmap.GetPixel(15, 15).ToArgb());
            }
        }

        // Opacity 1 on a shape inside a group of opacity 0.5 leaves the group's 0.5: the red
        // square is drawn half transparent, not left out.
        [Fact]
        public void SvgShapeInAHalfOpaqueGroupIsDrawnHalfOpaque()
        {
            using (Bitmap bitmap = PaintSvg("<svg xmlns='http://www.w3.org/2000/svg' width='100' height='100'>"
                + "<g opacity='0.5'><rect width='100' height='100' fill='#ff0000' opacity='1'/></g></svg>"))
            {
                Color color = bitmap.GetPixel(50, 50);
                Assert.True(color.R == 255 && color.G > 100 && color.G < 155, color.ToString());
            }
        }

        // A self-closing switch with a transform holds no children: the square after it is drawn.
        [Fact]
        public void SvgShapeAfterAnEmptySwitchIsDrawn()
        {
            using (Bitmap bitmap = PaintSvg("<svg xmlns='http://www.w3.org/2000/svg' width='100' height='100'>"
                + "<switch transform='translate(10,10)'/><rect width='50' height='50' fill='#ff0000'/></svg>"))
            {
                Assert.Equal(Color.Red.ToArgb(), bitmap.GetPixel(25, 25).ToArgb());
            }
        }

        // A circle whose radius adds pixels to points, 10px+10pt, has a radius of 20.
        [Fact]
        public void SvgCircleRadiusAddingPixelsToPointsIsTheirSum()
        {
            using (Bitmap bitmap = PaintSvg("<svg xmlns='http://www.w3.org/2000/svg' width='100' height='100'>"
                + "<circle cx='50' cy='50' r='10px+10pt' fill='#ff0000'/></svg>"))
            {
                Assert.Equal(Color.Red.ToArgb(), bitmap.GetPixel(50, 50).ToArgb());
                Assert.Equal(Color.Red.ToArgb(), bitmap.GetPixel(65, 50).ToArgb());
                Assert.Equal(Color.White.ToArgb(), bitmap.GetPixel(75, 50).ToArgb());
            }
        }

        // A closepath returns to the start of its own subpath, the last moveto, so the relative
        // moveto after it starts from there: the second square lies above the first.
        [Fact]
        public void SvgPathCloseReturnsToTheLastMoveTo()
        {
            using (Bitmap bitmap = PaintSvg("<svg xmlns='http://www.w3.org/2000/svg' width='100' height='100'>"
                + "<path d='M 0 0 L 1 0 M 50 50 h 40 v 40 h -40 z m 0 -40 h 40 v 30 h -40 z' fill='#ff0000'/></svg>"))
            {
                Assert.Equal(Color.Red.ToArgb(), bitmap.GetPixel(70, 70).ToArgb());
                Assert.Equal(Color.Red.ToArgb(), bitmap.GetPixel(70, 25).ToArgb());
            }
        }

        // A smooth curve after a line takes the current point as its first control point, not a
        // mirror of the earlier curve's: "S 90 10 90 10" after "L 50 10" runs straight along y=10.
        [Fact]
        public void SvgSmoothCurveAfterALineStartsAtTheCurrentPoint()
        {
            using (Bitmap bitmap = PaintSvg("<svg xmlns='http://www.w3.org/2000/svg' width='100' height='100'>"
                + "<path d='M 10 10 C 10 90 20 90 20 10 L 50 10 S 90 10 90 10' fill='none' stroke='#ff0000' stroke-width='4'/></svg>"))
            {
                Assert.Equal(Color.Red.ToArgb(), bitmap.GetPixel(70, 10).ToArgb());
            }
        }
    }
}
