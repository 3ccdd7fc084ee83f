using Xunit;

namespace Dalronia.Tests
{
    // Word tables whose w:tblW is a percentage (w:type pct, in fiftieths of a percent) of the width between the margins.
    public partial class WordMlTests
    {
        [Fact]
        public void PercentTableWidthIsTakenOfTheWidthBetweenTheMargins()
        {
            string table = "<w:tbl><w:tblPr><w:tblW w:w=\"{0}\" w:type=\"pct\"/><w:tblBorders>" + Line("top", 8, "000000") + Line("left", 8, "000000")
                + Line("bottom", 8, "000000") + Line("right", 8, "000000") + "</w:tblBorders></w:tblPr><w:tblGrid><w:gridCol w:w=\"1440\"/></w:tblGrid><w:tr>"
                + Cell("", "{1}") + "</w:tr></w:tbl>";
            string page = Render(string.Format(table, 2500, "Half") + "<w:p/>" + string.Format(table, 5000, "Full"), 1);
            // 2500 is 50% of the 468 pt between the 1-inch margins: the top border runs from 72 to 72 + 234 (and half its 1 pt
            // beyond); 5000 (100%) ends at the right margin, 540.
            Assert.Contains("<path path-data=\"M 73,719 L 72,720 L 306.5,720 L 305.5,719 Z\"", page);
            Assert.Matches("<path path-data=\"M 73,[0-9.]+ L 72,[0-9.]+ L 540.5,[0-9.]+ L 539.5,[0-9.]+ Z\"", page);
        }
    }
}
