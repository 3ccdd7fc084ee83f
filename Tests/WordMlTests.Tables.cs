using Xunit;

namespace Dalronia.Tests
{
    // Word 2003 XML tables on the Workstation's engine: the Word formatter's table grid (ReportFormatter.LayoutTable,
    // ContentBlock's cell borders, the cell layout's rows).
    public partial class WordMlTests
    {
        private static string Cell(string properties, string text)
        {
            return "<w:tc><w:tcPr>" + properties + "</w:tcPr><w:p>" + (text == null ? "" : "<w:r><w:rPr><w:rFonts w:ascii=\"DejaVu Sans\"/></w:rPr><w:t>"
                + text + "</w:t></w:r>") + "</w:p></w:tc>";
        }

        private static string Line(string side, int size, string color)
        {
            return "<w:" + side + " w:val=\"single\" w:sz=\"" + size + "\" w:space=\"0\" w:color=\"" + color + "\"/>";
        }

        [Fact]
        public void WordMlTableIsLaidOutOnItsGridWithTheCellWidthsAndBorders()
        {
            string page = Render("<w:tbl><w:tblPr><w:tblW w:w=\"4320\" w:type=\"dxa\"/><w:tblBorders>" + Line("top", 8, "000000") + Line("left", 8, "000000")
                + Line("bottom", 8, "000000") + Line("right", 8, "000000") + Line("insideH", 4, "000000") + Line("insideV", 4, "00FF00")
                + "</w:tblBorders></w:tblPr><w:tblGrid><w:gridCol w:w=\"1440\"/><w:gridCol w:w=\"2880\"/></w:tblGrid>"
                + "<w:tr>" + Cell("<w:tcW w:w=\"1440\" w:type=\"dxa\"/><w:vMerge w:val=\"restart\"/>", "A1") + Cell("<w:tcW w:w=\"2880\" w:type=\"dxa\"/>"
                + "<w:shd w:val=\"clear\" w:color=\"auto\" w:fill=\"FF0000\"/><w:tcBorders>" + Line("bottom", 24, "0000FF") + "</w:tcBorders>", "B1") + "</w:tr>"
                + "<w:tr>" + Cell("<w:tcW w:w=\"1440\" w:type=\"dxa\"/><w:vMerge/>", null) + Cell("<w:tcW w:w=\"2880\" w:type=\"dxa\"/>", "B2") + "</w:tr>"
                + "<w:tr>" + Cell("<w:tcW w:w=\"4320\" w:type=\"dxa\"/><w:gridSpan w:val=\"2\"/>", "Wide") + "</w:tr></w:tbl>", 1);
            // Columns of 1440 and 2880 twips (72 and 144 pt) from the left margin, inside the 1 pt (w:sz 8) outer border; the
            // first cell is merged down over two rows (w:vMerge), the last row's cell spans both columns (w:gridSpan).
            Assert.Contains("<group clip-region=\"M 73,692.81188 L 143.75,692.81188 L 143.75,719 L 73,719 Z\">", page);
            Assert.Contains("<text transform=\"1 0 0 1 144.25 709.7549\" unicodes=\"B1\"", page);
            Assert.Contains("<group clip-region=\"M 73,680.71781 L 287.5,680.71781 L 287.5,692.31188 L 73,692.31188 Z\">", page);
            // w:shd fills the second cell; its w:tcBorders bottom line (3 pt) replaces the table's inside line below it.
            Assert.Contains("<path path-data=\"M 144.25,707.40594 L 287.5,707.40594 L 287.5,720 L 144.25,720 Z\" fill=\"sRGB(1,0,0)\" />", page);
            Assert.Contains("<path path-data=\"M 143.75,705.90594 L 288.5,705.90594\" stroke=\"sRGB(0,0,1)\" stroke-line-width=\"3\" />", page);
            // The outer border and the inside lines: the vertical one stops at the spanning row, none runs across the merged cell.
            Assert.Contains("<path path-data=\"M 73,719 L 72,720 L 288.5,720 L 287.5,719 Z\" fill=\"sRGB(0,0,0)\" />", page);
            Assert.Contains("<path path-data=\"M 144,704.40594 L 144,692.81188\" stroke=\"sRGB(0,1,0)\" stroke-line-width=\"0.5\" />", page);
            Assert.Contains("<path path-data=\"M 73,692.56188 L 287.5,692.56188\" stroke=\"sRGB(0,0,0)\" stroke-line-width=\"0.5\" />", page);
            Assert.DoesNotContain("M 73,705.90594", page);
        }

        [Fact]
        public void WordMlTableIsCentredAndItsCellsAlignTheirContentVertically()
        {
            string page = Render("<w:tbl><w:tblPr><w:tblW w:w=\"4000\" w:type=\"dxa\"/><w:jc w:val=\"center\"/></w:tblPr><w:tblGrid><w:gridCol w:w=\"2000\"/>"
                + "<w:gridCol w:w=\"2000\"/></w:tblGrid><w:tr><w:trPr><w:trHeight w:val=\"720\"/></w:trPr>" + Cell("<w:tcW w:w=\"2000\" w:type=\"dxa\"/>"
                + "<w:vAlign w:val=\"center\"/>", "Mid") + Cell("<w:tcW w:w=\"2000\" w:type=\"dxa\"/><w:vAlign w:val=\"bottom\"/>", "Low") + "</w:tr></w:tbl>", 1);
            // The 200 pt wide table stands in the middle of the 468 pt between the margins: 72 + (468 - 200) / 2.
            Assert.Contains("<text transform=\"1 0 0 1 206 ", page);
            // The row is 36 pt (w:trHeight 720) high from the top margin (720 down to 684); the first cell's line is centred
            // in it, the second one's sits on its bottom.
            Assert.Contains("<text transform=\"1 0 0 1 206 698.55193\" unicodes=\"Mid\"", page);
            Assert.Contains("<text transform=\"1 0 0 1 306 686.34896\" unicodes=\"Low\"", page);
        }
    }
}
