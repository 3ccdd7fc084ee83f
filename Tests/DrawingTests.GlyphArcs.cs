using System.Collections.Generic;
using System.IO;
using Dalronia.Fonts;
using Xunit;

namespace Dalronia.Tests
{
    public partial class DrawingTests
    {
        // The outline the GDI+ page renderer draws a glyph from (Font.DrawGlyph): a PostScript
        // font's glyph whose bottom-right corner is rounded by arcto is one closed contour, its arc
        // running from the tangent point on the bottom edge to the one on the right edge.
        [Fact]
        public void GlyphCornerRoundedByArctoEndsOnItsSecondTangentPoint()
        {
            Font font = Font.Load(new MemoryStream(System.Text.Encoding.ASCII.GetBytes(
                "%!FontType1-1.0: Rounded 001\n/Rounded 12 dict begin\n/FontName /Rounded def\n/FontType 3 def\n"
                + "/FontMatrix [0.001 0 0 0.001 0 0] def\n/FontBBox [0 0 400 400] def\n/Encoding StandardEncoding def\n"
                + "/BuildChar { pop pop 500 0 0 0 400 400 setcachedevice newpath 0 0 moveto 400 0 400 400 100 arcto"
                + " pop pop pop pop 400 400 lineto 0 400 lineto closepath } def\ncurrentdict end\ndefinefont pop\n")));
            Outline outline = new Outline();
            font.DrawGlyph(65, outline);

            Assert.Equal(1, outline.Contours);
            Assert.Equal(new[] { "400,100" }, outline.CurveEnds.ToArray());
        }

        // A TrueType glyph (no font program) whose instructions move points directly (MDAP, MDRP),
        // round (ROUND) and ask the size (MPPEM) is still run through and drawn.
        [Fact]
        public void TrueTypeGlyphWithMoveRoundAndSizeInstructionsIsDrawn()
        {
            byte[] glyf = { 0, 1, 0, 0, 0, 0, 0, 100, 0, 100, 0, 2,
                0, 9, 0xB0, 0, 0x2E, 0x4B, 0x68, 0x21, 0xB0, 0, 0xC0,
                1, 1, 1, 0, 0, 0, 100, 0xFF, 0x9C, 0, 0, 0, 0, 0, 100 };
            Dalronia.Fonts.Programs.SimpleGlyph glyph = new Dalronia.Fonts.Programs.SimpleGlyph(new MemoryStream(glyf));
            PathBoundsCalculator bounds = new PathBoundsCalculator();
            glyph.DrawTransformed(bounds, null, 12, 12);

            Assert.Equal(new[] { 0, 0, 100, 100 }, bounds.Bounds);
        }

        private class Outline : Dalronia.Drawing.PathBuilder
        {
            public int Contours;
            public readonly List<string> CurveEnds = new List<string>();

            public override void SetOrigin(double x, double y)
            {
                Contours++;
                base.SetOrigin(x, y);
            }

            public override void SetLastPoint(double x0, double y0, double x1, double y1, double x2, double y2)
            {
                CurveEnds.Add(System.Math.Round(x2) + "," + System.Math.Round(y2));
                base.SetLastPoint(x0, y0, x1, y1, x2, y2);
            }
        }
    }
}
