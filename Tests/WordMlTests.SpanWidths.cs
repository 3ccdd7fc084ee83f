using Xunit;

namespace Dalronia.Tests
{
    // Column widths of a Word table whose spanning cells ask for absolute widths (CellLayout.Table).
    public partial class WordMlTests
    {
        [Fact]
        public void SpanningCellWidthCountsAfterASpanOverAPercentColumn()
        {
            string page = Render("<w:tbl><w:tblPr><w:tblW w:w=\"0\" w:type=\"auto\"/></w:tblPr><w:tblGrid><w:gridCol w:w=\"1000\"/><w:gridCol w:w=\"1000\"/>"
                + "<w:gridCol w:w=\"1000\"/></w:tblGrid>"
                + "<w:tr>" + Cell("<w:tcW w:w=\"1000\" w:type=\"pct\"/>", "a") + Cell("<w:tcW w:w=\"0\" w:type=\"auto\"/>", "b") + Cell("<w:tcW w:w=\"0\" w:type=\"auto\"/>", "c") + "</w:tr>"
                + "<w:tr>" + Cell("<w:tcW w:w=\"4000\" w:type=\"dxa\"/><w:gridSpan w:val=\"2\"/>", "x") + Cell("<w:tcW w:w=\"0\" w:type=\"auto\"/>", "y") + "</w:tr>"
                + "<w:tr>" + Cell("<w:tcW w:w=\"0\" w:type=\"auto\"/>", "p") + Cell("<w:tcW w:w=\"8000\" w:type=\"dxa\"/><w:gridSpan w:val=\"2\"/>", "q") + "</w:tr></w:tbl>", 1);
            // The first column keeps its 20% (93.6 pt of the 468 pt); the 200 pt span over it gives out nothing, and the
            // 400 pt that q asks for over the other two columns is shared between them, the table then fitting the margins.
            Assert.Contains("<text transform=\"1 0 0 1 165.6 710.7549\" unicodes=\"b\"", page);
            Assert.Contains("<text transform=\"1 0 0 1 353.01398 710.7549\" unicodes=\"c\"", page);
        }
    }
}
