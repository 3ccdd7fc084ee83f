using System.Text.RegularExpressions;
using Dalronia.Publisher;
using Xunit;

namespace Dalronia.Tests
{
    // XSL-FO float, folio-prefix and folio-suffix through the Workstation's format job (the helpers of WorkstationPageTests).
    public partial class WorkstationPageTests
    {
        [Fact]
        public void FloatContentIsLaidOutAndFolioPrefixAndSuffixWrapThePageNumber()
        {
            string fo = "<fo:root xmlns:fo=\"http://www.w3.org/1999/XSL/Format\"><fo:layout-master-set><fo:simple-page-master master-name=\"A4\" page-width=\"210mm\" page-height=\"297mm\" margin=\"20mm\">"
                + "<fo:region-body margin-top=\"15mm\"/><fo:region-before extent=\"10mm\"/></fo:simple-page-master></fo:layout-master-set><fo:page-sequence master-reference=\"A4\" font-family=\"DejaVu Sans\">"
                + "<fo:folio-prefix>p. </fo:folio-prefix><fo:folio-suffix> of 2</fo:folio-suffix>"
                + "<fo:static-content flow-name=\"xsl-region-before\"><fo:block>Page <fo:page-number/></fo:block></fo:static-content><fo:flow flow-name=\"xsl-region-body\">"
                + "<fo:block>Before <fo:float float=\"none\"><fo:block>NONE-FLOAT</fo:block></fo:float> after.</fo:block>"
                + "<fo:block>Start <fo:float float=\"start\"><fo:block-container width=\"40mm\"><fo:block>START-FLOAT</fo:block></fo:block-container></fo:float>"
                + "text that goes on long enough to fill this line and to run on beside the float on the next line.</fo:block>"
                + "<fo:block>Third <fo:float float=\"before\"><fo:block>BEFORE-FLOAT</fo:block></fo:float> end.</fo:block>"
                + "<fo:block break-before=\"page\">Second page</fo:block></fo:flow></fo:page-sequence></fo:root>";
            string[] pages = Regex.Split(Alt(".fo", fo, TransformSourceKind.XslFo, 2), "<page ");
            // float="none" stays in the flow: its block stands between the lines of its anchor block.
            Assert.Contains("<text transform=\"1 0 0 1 56.69291 -120.13545\" unicodes=\"NONE-FLOAT\"", pages[1]);
            Assert.Contains("<text transform=\"1 0 0 1 56.69291 -131.77607\" unicodes=\"after.\"", pages[1]);
            // float="start" stands at the start edge of the next line, 40 mm wide, and the text runs on beside it.
            Assert.Contains("<text transform=\"1 0 0 1 56.69291 -155.05732\" unicodes=\"START-FLOAT\"", pages[1]);
            Assert.Contains("<text transform=\"1 0 0 1 170.07874 -155.05732\" unicodes=\"line.\"", pages[1]);
            // float="before" is built at once, so its content is laid out too.
            Assert.Contains("unicodes=\"BEFORE-FLOAT\"", pages[1]);
            // The header's page number is wrapped in the page-sequence's folio-prefix and folio-suffix.
            for (int page = 1; page <= 2; page++)
            {
                Assert.Contains("<text transform=\"1 0 0 1 84.52983 -65.97514\" unicodes=\"p.\"", pages[page]);
                Assert.Contains("<text transform=\"1 0 0 1 97.23491 -65.97514\" unicodes=\"" + page + "\"", pages[page]);
                Assert.Contains("<text transform=\"1 0 0 1 103.59721 -65.97514\" unicodes=\"of2\"", pages[page]);
            }
        }
    }
}
