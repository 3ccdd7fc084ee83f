using System.IO;
using Dalronia.Fonts;
using Xunit;

namespace Dalronia.Tests
{
    // The Workstation's fonts: a Type 1 font program read through the PostScript interpreter
    // (Font.Load -> PostScriptFont -> Type1Font2), its glyphs drawn by running BuildChar; and the
    // standard 14 fonts the font cache adds for PDF (Type1StandardFont).
    public class FontTests
    {
        private const string Program =
            "%!FontType1-1.0: Box 001\n" +
            "/Box 12 dict begin\n" +
            "/FontName /Box def\n" +
            "/FontType 3 def\n" +
            "/FontMatrix [0.001 0 0 0.001 0 0] def\n" +
            "/FontBBox [0 -10 600 700] def\n" +
            "/Encoding StandardEncoding def\n" +
            "/BuildChar { pop pop 500 0 0 0 400 700 setcachedevice newpath 0 0 moveto 400 0 lineto 0 700 rlineto closepath } def\n" +
            "currentdict end\n" +
            "definefont pop\n";

        [Fact]
        public void Type1ProgramDrawsItsGlyphsThroughBuildChar()
        {
            Font font = Font.Load(new MemoryStream(System.Text.Encoding.ASCII.GetBytes(Program)));

            Assert.IsType<PostScriptFont>(font);
            Assert.Equal("Box", font.FullName);
            // 'A' is code 65 of the StandardEncoding the program names.
            Assert.Equal(500, font.Width(65));
            Assert.Equal(new System.Drawing.Rectangle(0, 0, 400, 700), font.GetBounds(65));
            GlyphData glyph = font.GetGlyph(65);
            Assert.Equal(3, glyph.Segments.Count);
            Assert.Equal(PathSegmentType.Close, glyph.Segments[2].Type);
            Assert.Equal(new System.Drawing.Point(400, 700), glyph.Segments[1][1]);
        }

        [Fact]
        public void StandardFontMetricsGoByTheWinAnsiCode()
        {
            Type1StandardFont helvetica = new Type1StandardFont(FontNameId.Helvetica);

            Assert.Equal(128, helvetica.Encoding.GetCodeByUnicode(0x20AC));
            Assert.Equal("Euro", helvetica.Encoding.GetName(128));
            Assert.Equal(667, helvetica.Width(helvetica.Encoding.GetCodeByUnicode('A')));
            Assert.Equal(0, helvetica.Encoding.GetCodeByUnicode(0x0416));
            Assert.Equal(700, helvetica.CharMap.SubscriptXSize);
        }
    }
}
