using System.Text.RegularExpressions;
using Dalronia.Publisher;
using Xunit;

namespace Dalronia.Tests
{
    // HTML and XHTML pages with CSS borders and page breaks, laid out by the Workstation's format job.
    public partial class WorkstationPageTests
    {
        [Fact]
        public void XhtmlCssBordersAndTableBorderAreDrawn()
        {
            string alt = Alt(".xhtml", "<html xmlns=\"http://www.w3.org/1999/xhtml\"><body style=\"font-family: 'DejaVu Sans'\"><p style=\"border: 1pt solid blue\">One</p>"
                + "<table border=\"1\"><tr><td style=\"border-width: 2pt; border-style: solid; border-color: red\">A</td><td>B</td></tr></table></body></html>", TransformSourceKind.Xhtml, 1);
            // The paragraph's four sides in blue, the first cell's in red 2 pt; border="1" gives the table an outset
            // frame and the other cell an inset one, each two grey and two black sides.
            Assert.Equal(4, Regex.Matches(alt, "stroke=\"sRGB\\(0,0,1\\)\" />").Count);
            Assert.Equal(4, Regex.Matches(alt, "stroke=\"sRGB\\(1,0,0\\)\" stroke-line-width=\"2\"").Count);
            Assert.Equal(4, Regex.Matches(alt, "fill=\"sRGB\\(0.5,0.5,0.5\\)\"").Count);
            // The second cell's inset frame starts at its own column, past the first cell's red box (7.5 to 20.2).
            Assert.Contains("<path path-data=\"M 22.43732,806.76054 L 21.68732,807.51054 L 21.68732,794.36991 L 22.43732,795.11991 Z\" fill=\"sRGB(0,0,0)\" />", alt);
        }

        [Fact]
        public void HtmlPageBreaksStartNewPages()
        {
            const string body = "<body style=\"font-family: 'DejaVu Sans'\"><p>One</p><p style=\"page-break-before: right; page-break-after: always\">Two</p><p>Three</p></body></html>";
            string html = Alt(".html", "<html>" + body, TransformSourceKind.Html, 4);
            string xhtml = Alt(".xhtml", "<html xmlns=\"http://www.w3.org/1999/xhtml\">" + body, TransformSourceKind.Xhtml, 4);
            // "Two" goes to the next right-hand (odd) page, 3, leaving page 2 blank; "Three" follows on page 4.
            Assert.Matches("label=\"2\">\\s*<group />\\s*</page>\\s*<page [^>]*label=\"3\">\\s*<group>\\s*<text [^>]*unicodes=\"Two\"", html);
            Assert.Matches("label=\"4\">\\s*<group>\\s*<text [^>]*unicodes=\"Three\"", html);
            Assert.Equal(html, xhtml);
        }
    }
}
