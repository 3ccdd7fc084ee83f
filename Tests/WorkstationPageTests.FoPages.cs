/*
 * Three XSL-FO page checks laid out through Alt: masters chosen by page position with grouped page
 * numbers, an absolutely placed block container, and a rule leader of fixed length. Each reads
 * glyph runs and paths from the Alt text by their transform or path data.
 */
using System.Linq;
using System.Text.RegularExpressions;
using Dalronia.Publisher;
using Xunit;

namespace Dalronia.Tests
{
    public partial class WorkstationPageTests
    {
        [Fact]
        public void PagePositionPicksTheMasterAndGroupingSplitsThePageNumber()
        {
            const string master = "<fo:simple-page-master master-name=\"{0}\" page-width=\"210mm\" page-height=\"297mm\" margin=\"20mm\"><fo:region-body margin-top=\"15mm\"/>"
                + "<fo:region-before region-name=\"{0}-before\" extent=\"10mm\"/></fo:simple-page-master>";
            const string head = "<fo:static-content flow-name=\"{0}-before\"><fo:block>{0} <fo:page-number/></fo:block></fo:static-content>";
            // Each master carries its own region-before named after it, and each static content
            // feeds one of them, so a page's header shows which master it got.
            string alt = Alt(".fo", "<fo:root xmlns:fo=\"http://www.w3.org/1999/XSL/Format\"><fo:layout-master-set>" + string.Format(master, "F") + string.Format(master, "L") + string.Format(master, "P")
                + "<fo:page-sequence-master master-name=\"book\"><fo:repeatable-page-master-alternatives><fo:conditional-page-master-reference master-reference=\"F\" page-position=\"first\"/>"
                + "<fo:conditional-page-master-reference master-reference=\"L\" page-position=\"last\"/><fo:conditional-page-master-reference master-reference=\"P\"/>"
                + "</fo:repeatable-page-master-alternatives></fo:page-sequence-master></fo:layout-master-set>"
                + "<fo:page-sequence master-reference=\"book\" font-family=\"DejaVu Sans\" initial-page-number=\"1234\" grouping-separator=\",\" grouping-size=\"3\">"
                + string.Format(head, "F") + string.Format(head, "L") + string.Format(head, "P") + "<fo:flow flow-name=\"xsl-region-body\"><fo:block>One</fo:block>"
                + "<fo:block break-before=\"page\">Two</fo:block><fo:block break-before=\"page\">Three</fo:block></fo:flow></fo:page-sequence></fo:root>", TransformSourceKind.XslFo, 3);
            // The first page takes F, the last L, the one between P; the numbers run from 1234 in groups of three.
            string pages = string.Join(" ", Regex.Matches(alt, "label=\"(\\d+)\"|unicodes=\"([^\"]*)\"").Cast<Match>().Select(m => m.Groups[1].Value + m.Groups[2].Value));
            // P serves page 2 as the alternative with no condition; 1234 with grouping size 3 and
            // a comma reads 1,234.
            Assert.Equal("1 One F 1,234 2 Two P 1,235 3 Three L 1,236", pages);
        }

        [Fact]
        public void AbsoluteBlockContainerStandsAtItsTopAndLeft()
        {
            string alt = Alt(".fo", Fo("<fo:block font-family=\"DejaVu Sans\"><fo:block>Before</fo:block><fo:block-container absolute-position=\"absolute\" top=\"300pt\" left=\"200pt\" width=\"100pt\">"
                + "<fo:block>Placed</fo:block></fo:block-container><fo:block>After</fo:block></fo:block>"), TransformSourceKind.XslFo, 1);
            // 300 pt below and 200 pt right of the region's corner (56.69 pt in); the flow runs on under "Before" as if it were not there.
            Assert.Contains("<text transform=\"1 0 0 1 256.69291 -365.97514\" unicodes=\"Placed\"", alt);
            // Placed sits at 56.69291 + 200 = 256.69291 across, and at the first line's −65.97514
            // moved 300 pt down to −365.97514. After takes the second line, as it would with no
            // container.
            Assert.Contains("<text transform=\"1 0 0 1 56.69291 -77.61576\" unicodes=\"After\"", alt);
        }

        [Fact]
        public void RuleLeaderIsAsLongAsItsLeaderLength()
        {
            string alt = Alt(".fo", Fo("<fo:block font-family=\"DejaVu Sans\">A<fo:leader leader-pattern=\"rule\" leader-length=\"100pt\"/>B</fo:block>"), TransformSourceKind.XslFo, 1);
            // The rule runs 100 pt from the end of "A", and "B" follows it.
            Assert.Contains("<path path-data=\"M 63.53373,-65.97514 L 163.53373,-65.97514\" stroke=\"sRGB(0,0,0)\" />", alt);
            // "A" ends at 63.53373, and 63.53373 + 100 = 163.53373 is both the rule's end and
            // where "B" starts, on the same baseline.
            Assert.Contains("<text transform=\"1 0 0 1 163.53373 -65.97514\" unicodes=\"B\"", alt);
        }
    }
}
