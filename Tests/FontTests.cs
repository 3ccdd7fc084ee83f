using System.IO;
using Dalronia.Fonts;
using Xunit;
using Type1Program = Dalronia.Fonts.Programs.Type1Font;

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

        [Fact]
        public void Type1FontSavedAsPfbIsCutIntoTypedSegmentsEndedByTheEndMarker()
        {
            const string path = "/usr/share/fonts/X11/Type1/NimbusSans-Regular.pfb";
            foreach (Type1Program.SaveFormat format in new[] { Type1Program.SaveFormat.PfbBinary, Type1Program.SaveFormat.PfbAscii })
            {
                MemoryStream output = new MemoryStream();
                new Type1Program(path).Save(output, format);

                // Each segment is 0x80, its type and a little-endian length; type 3 ends the file.
                byte[] pfb = output.ToArray();
                System.Collections.Generic.List<int> types = new System.Collections.Generic.List<int>();
                int at = 0;
                while (at < pfb.Length && pfb[at] == 0x80 && pfb[at + 1] != 3)
                {
                    types.Add(pfb[at + 1]);
                    at += 6 + System.BitConverter.ToInt32(pfb, at + 2);
                }
                Assert.Equal(format == Type1Program.SaveFormat.PfbBinary ? new[] { 1, 2, 1 } : new[] { 1, 1, 1 }, types.ToArray());
                Assert.Equal(pfb.Length - 2, at);
                Assert.Equal("cleartomark\r", System.Text.Encoding.ASCII.GetString(pfb, at - 12, 12));
            }
        }

        [Fact]
        public void DeviceMetricsRecordsAreKeptInPixelSizeOrder()
        {
            // An hdmx table for two glyphs with one record, 12 pixels per em.
            byte[] hdmx = { 0, 0, 0, 1, 0, 0, 0, 4, 12, 7, 6, 7 };
            Dalronia.Fonts.Programs.DeviceMetricsTable table = new Dalronia.Fonts.Programs.DeviceMetricsTable(new MemoryStream(hdmx), 2);
            foreach (byte size in new byte[] { 16, 8, 10 })
            {
                DeviceRecord record = new DeviceRecord();
                record.PixelSize = size;
                record.Widths = new System.Collections.ArrayList { (byte)5, (byte)5 };
                table.InsertRecord(record);
            }

            MemoryStream output = new MemoryStream();
            table.Save(output, 2);
            byte[] saved = output.ToArray();
            Assert.Equal(new byte[] { 8, 10, 12, 16 }, new[] { saved[8], saved[12], saved[16], saved[20] });
            Assert.Equal(new byte[] { 6, 7 }, new[] { saved[18], saved[19] });
        }

        [Fact]
        public void PostTableFieldsAreReadUnderTheirOwnNames()
        {
            // A version 3 post table: fixed pitch 1, then the four memory fields 2, 3, 4 and 5.
            byte[] post = { 0, 3, 0, 0, 0, 0, 0, 0, 255, 156, 0, 50, 0, 0, 0, 1, 0, 0, 0, 2, 0, 0, 0, 3, 0, 0, 0, 4, 0, 0, 0, 5 };
            PostTable table = new PostTable(new MemoryStream(post));

            Assert.Equal(new[] { 1, 2, 3, 4, 5 },
                new[] { table.IsFixedPitch, table.MinMemType42, table.MaxMemType42, table.MinMemType1, table.MaxMemType1 });
        }

        [Fact]
        public void CompactFontIsACidFontOnlyWhenItsTopDictNamesRegistryAndOrdering()
        {
            // Header, a name INDEX holding "A", a top dict INDEX holding "1 isFixedPitch", and
            // empty string and global subr INDEXes.
            byte[] fixedPitch = { 1, 0, 4, 1, 0, 1, 1, 1, 2, 0x41, 0, 1, 1, 1, 4, 140, 12, 1, 0, 0, 0, 0 };
            Assert.False(new CffFontReader(new MemoryStream(fixedPitch)).IsCidFont);

            // The same font with "0 0 0 ROS" as its top dict.
            byte[] cid = { 1, 0, 4, 1, 0, 1, 1, 1, 2, 0x41, 0, 1, 1, 1, 6, 139, 139, 139, 12, 30, 0, 0, 0, 0 };
            Assert.True(new CffFontReader(new MemoryStream(cid)).IsCidFont);
        }
    }
}
