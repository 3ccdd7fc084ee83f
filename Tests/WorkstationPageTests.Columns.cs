using Dalronia.Publisher;
using Xunit;

namespace Dalronia.Tests
{
    // XSL-FO table and column widths through the Workstation's format job (the helpers of WorkstationPageTests).
    public partial class WorkstationPageTests
    {
        [Fact]
        public void FixedTableSpreadsItsColumnsOverItsWidth()
        {
            System.Func<string, string, string> table = (width, columns) => Alt(".fo", Fo("<fo:block font-family=\"DejaVu Sans\"><fo:table table-layout=\"fixed\" width=\""
                + width + "\" border=\"1pt solid black\">" + columns + "<fo:table-body><fo:table-row><fo:table-cell><fo:block>P1</fo:block></fo:table-cell>"
                + "<fo:table-cell border=\"1pt solid red\"><fo:block>P3</fo:block></fo:table-cell></fo:table-row></fo:table-body></fo:table></fo:block>"), TransformSourceKind.XslFo, 1);
            const string proportional = "<fo:table-column column-width=\"proportional-column-width(";
            // 1:3 of the region's 481.89 pt less half of each outer border: the second column starts 120.72 pt on, P3 past its 0.5 pt border half.
            Assert.Contains("<text transform=\"1 0 0 1 177.91535 -66.47514\" unicodes=\"P3\"", table("100%", proportional + "1)\"/>" + proportional + "3)\"/>"));
            // 100 pt fixed, the proportional column takes the rest of 400 pt: the table's end border ends at 456.69 pt.
            string fixedFirst = table("400pt", "<fo:table-column column-width=\"100pt\"/>" + proportional + "1)\"/>");
            Assert.Contains("<text transform=\"1 0 0 1 157.69291 -66.47514\" unicodes=\"P3\"", fixedFirst);
            Assert.Contains("<path path-data=\"M 456.19291,-56.19291 L 456.19291,-69.83354\"", fixedFirst);
        }

        [Fact]
        public void TableKeepsItsWidthForEveryColumnSetUp()
        {
            const string column = "<fo:table-column column-width=\"";
            System.Func<string, string, string> table = (collapse, columns) => Alt(".fo", Fo("<fo:block font-family=\"DejaVu Sans\"><fo:table table-layout=\"fixed\" width=\"300pt\"" + collapse
                + " border=\"1pt solid black\">" + columns + "<fo:table-body><fo:table-row><fo:table-cell border=\"1pt solid blue\"><fo:block>P1</fo:block></fo:table-cell><fo:table-cell border=\"1pt solid red\">"
                + "<fo:block>P3</fo:block></fo:table-cell></fo:table-row></fo:table-body></fo:table></fo:block>"), TransformSourceKind.XslFo, 1);
            foreach (string columns in new[] { "", column + "50%\"/>" + column + "50%\"/>", column + "proportional-column-width(1)\"/>" + column + "proportional-column-width(1)\"/>" })
            {
                // 300 pt = 1 pt border + 4 + a 143 pt cell + 4 + a 143 pt cell + 4 + 1 pt border: P3 153 pt on, the end border drawn 299 pt on.
                string alt = table(" border-collapse=\"separate\" border-separation=\"4pt\"", columns);
                Assert.Contains("<text transform=\"1 0 0 1 209.69291 -68.97514\" unicodes=\"P3\"", alt);
                Assert.Contains("<path path-data=\"M 355.69291,-56.19291 L 355.69291,-77.33354\" stroke=\"sRGB(0,0,0)\"", alt);
                // Collapsed, the columns share 300 pt less half of each outer border: the end border's middle 299.5 pt on, its outer edge 300 pt on.
                alt = table("", columns);
                Assert.Contains("<text transform=\"1 0 0 1 207.19291 -66.47514\" unicodes=\"P3\"", alt);
                Assert.Contains("<path path-data=\"M 356.19291,-56.19291 L 356.19291,-69.83354\" stroke=\"sRGB(1,0,0)\"", alt);
            }
        }
    }
}
