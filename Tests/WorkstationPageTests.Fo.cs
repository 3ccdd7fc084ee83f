using System.Linq;
using Dalronia.Publisher;
using Xunit;

namespace Dalronia.Tests
{
    // XSL-FO keeps, indents and widths through the Workstation's format job (the helpers of WorkstationPageTests).
    public partial class WorkstationPageTests
    {
        [Fact]
        public void KeepWithNextWithinColumnTakesTheHeadingToTheNextPage()
        {
            // 61 lines fill page 1 up to its last line, where the heading falls.
            string lines = string.Concat(Enumerable.Range(0, 61).Select(i => "<fo:block>L" + i + "</fo:block>"));
            System.Func<string, string> page2 = keep => Alt(".fo", Fo("<fo:block font-family=\"DejaVu Sans\">" + lines
                + "<fo:block " + keep + "=\"always\">Head</fo:block><fo:block>Body</fo:block></fo:block>"), TransformSourceKind.XslFo, 2);
            const string top = "label=\"2\">\\s*<group>\\s*<text transform=\"1 0 0 1 56.69291 -65.97514\" unicodes=\"";
            // Kept with its body within the column, the heading heads page 2; a keep within the line leaves it on page 1.
            Assert.Matches(top + "Head\"", page2("keep-with-next.within-column"));
            Assert.Matches(top + "Body\"", page2("keep-with-next.within-line"));
        }

        [Fact]
        public void StartAndEndIndentsMoveTheBlocks()
        {
            string alt = Alt(".fo", Fo("<fo:block font-family=\"DejaVu Sans\"><fo:block start-indent=\"20pt\">A<fo:block start-indent=\"40pt\">B</fo:block></fo:block>"
                + "<fo:block end-indent=\"20pt\" text-align=\"end\">C</fo:block></fo:block>"), TransformSourceKind.XslFo, 1);
            // start-indent counts from the region's start edge (56.69 pt), end-indent from its end edge (538.58 pt).
            Assert.Contains("<text transform=\"1 0 0 1 76.69291 -65.97514\" unicodes=\"A\"", alt);
            Assert.Contains("<text transform=\"1 0 0 1 96.69291 -77.61576\" unicodes=\"B\"", alt);
            Assert.Contains("<text transform=\"1 0 0 1 511.", alt);
        }

        [Fact]
        public void SpaceAfterAndMarginBottomPushTheNextBlockDown()
        {
            string alt = Alt(".fo", Fo("<fo:block font-family=\"DejaVu Sans\"><fo:block space-after=\"20pt\">One</fo:block>"
                + "<fo:block margin-bottom=\"20pt\">Two</fo:block><fo:block>Three</fo:block></fo:block>"), TransformSourceKind.XslFo, 1);
            // Each block's 20 pt after space stands below its line (11.64 pt), apart from the line's half-leading.
            Assert.Contains("<text transform=\"1 0 0 1 56.69291 -97.61576\" unicodes=\"Two\"", alt);
            Assert.Contains("<text transform=\"1 0 0 1 56.69291 -129.25639\" unicodes=\"Three\"", alt);
        }

        [Fact]
        public void TableWidthSizesTheTable()
        {
            string alt = Alt(".fo", Fo("<fo:block font-family=\"DejaVu Sans\"><fo:table width=\"100pt\" background-color=\"yellow\"><fo:table-body><fo:table-row>"
                + "<fo:table-cell><fo:block>A</fo:block></fo:table-cell></fo:table-row></fo:table-body></fo:table></fo:block>"), TransformSourceKind.XslFo, 1);
            // The table's background spans 100 pt from the region's start edge, not just the cell's text.
            Assert.Contains("<path path-data=\"M 56.69291,-68.33354 L 156.69291,-68.33354 L 156.69291,-56.69291 L 56.69291,-56.69291 Z\" fill=\"sRGB(1,1,0)\" />", alt);
        }
    }
}
