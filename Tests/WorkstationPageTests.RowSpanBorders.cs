/*
 * Two facts lay out the same table, once in XSL-FO and once in HTML: a collapsed-border table
 * whose first cell spans both rows, has a 20 pt bottom border and aligns its text to its end. Each
 * fact finds the text transforms in the Alt output and checks that A lands 10 pt above C2.
 */
using Dalronia.Publisher;
using Xunit;

namespace Dalronia.Tests
{
    // A cell spanning two rows of a collapsed-border table keeps half of its own bottom border inside it.
    public partial class WorkstationPageTests
    {
        [Fact]
        public void FoRowSpanningCellEndsAboveItsBottomBorder()
        {
            // Every cell in the second column holds two lines, so the rows set the spanning cell's
            // height, not A.
            string alt = Alt(".fo", Fo("<fo:block font-family=\"DejaVu Sans\"><fo:table table-layout=\"fixed\" width=\"200pt\" border-collapse=\"collapse\">"
                + "<fo:table-column column-width=\"100pt\"/><fo:table-column column-width=\"100pt\"/><fo:table-body><fo:table-row>"
                + "<fo:table-cell number-rows-spanned=\"2\" border-bottom=\"20pt solid red\" display-align=\"after\"><fo:block>A</fo:block></fo:table-cell>"
                + "<fo:table-cell><fo:block>B</fo:block><fo:block>B2</fo:block></fo:table-cell></fo:table-row>"
                + "<fo:table-row><fo:table-cell><fo:block>C</fo:block><fo:block>C2</fo:block></fo:table-cell></fo:table-row></fo:table-body></fo:table></fo:block>"),
                TransformSourceKind.XslFo, 1);
            // The neighbouring rows end with C2's line; A, aligned to its cell's end, sits half the 20 pt border (10 pt) higher.
            Assert.Contains("<text transform=\"1 0 0 1 156.69291 -100.89701\" unicodes=\"C2\"", alt);
            // -90.89701 is C2's -100.89701 plus 10: half of the 20 pt border.
            Assert.Contains("<text transform=\"1 0 0 1 56.69291 -90.89701\" unicodes=\"A\"", alt);
        }

        [Fact]
        public void HtmlRowSpanningCellEndsAboveItsBottomBorder()
        {
            // The br tags give each right-hand cell two lines, and vertical-align bottom does what
            // display-align after does in the FO fact.
            string alt = Alt(".html", "<html><body style=\"font-family: 'DejaVu Sans'\"><table style=\"border-collapse: collapse; width: 200pt\"><tr>"
                + "<td rowspan=\"2\" style=\"border-bottom: 20pt solid red; vertical-align: bottom\">A</td><td>B<br/>B2</td></tr><tr><td>C<br/>C2</td></tr>"
                + "</table></body></html>", TransformSourceKind.Html, 1);
            Assert.Contains("<text transform=\"1 0 0 1 56.35945 791.68566\" unicodes=\"C2\"", alt);
            // 801.68566 is C2's 791.68566 plus the same 10 pt, since y here grows up the page.
            Assert.Contains("<text transform=\"1 0 0 1 6 801.68566\" unicodes=\"A\"", alt);
        }
    }
}
