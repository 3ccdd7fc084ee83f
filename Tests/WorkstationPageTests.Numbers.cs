using Dalronia.Publisher;
using Xunit;

namespace Dalronia.Tests
{
    // Page numbers in a page-sequence's format; the HTML rule (the helpers of WorkstationPageTests).
    public partial class WorkstationPageTests
    {
        [Fact]
        public void PageSequenceFormatNumbersItsPagesAndHrDrawsARule()
        {
            string fo = "<fo:root xmlns:fo=\"http://www.w3.org/1999/XSL/Format\"><fo:layout-master-set><fo:simple-page-master master-name=\"A4\" page-width=\"210mm\" page-height=\"297mm\" margin=\"20mm\">"
                + "<fo:region-body margin-bottom=\"15mm\"/><fo:region-after extent=\"10mm\"/></fo:simple-page-master></fo:layout-master-set><fo:page-sequence master-reference=\"A4\" format=\"{0}\" font-family=\"DejaVu Sans\">"
                + "<fo:static-content flow-name=\"xsl-region-after\"><fo:block><fo:page-number/></fo:block></fo:static-content><fo:flow flow-name=\"xsl-region-body\"><fo:block>One</fo:block>"
                + "<fo:block break-before=\"page\">Two</fo:block><fo:block break-before=\"page\">Three</fo:block><fo:block break-before=\"page\">Four</fo:block></fo:flow></fo:page-sequence></fo:root>";
            // The footer's number takes the format: lower and upper Roman, decimal padded to the token's width.
            Assert.Matches("unicodes=\"One\"[\\s\\S]*unicodes=\"i\"[\\s\\S]*unicodes=\"ii\"[\\s\\S]*unicodes=\"iii\"[\\s\\S]*unicodes=\"iv\"", Alt(".fo", string.Format(fo, "i"), TransformSourceKind.XslFo, 4));
            Assert.Matches("unicodes=\"One\"[\\s\\S]*unicodes=\"I\"[\\s\\S]*unicodes=\"II\"[\\s\\S]*unicodes=\"III\"[\\s\\S]*unicodes=\"IV\"", Alt(".fo", string.Format(fo, "I"), TransformSourceKind.XslFo, 4));
            Assert.Matches("unicodes=\"One\"[\\s\\S]*unicodes=\"01\"[\\s\\S]*unicodes=\"02\"", Alt(".fo", string.Format(fo, "01"), TransformSourceKind.XslFo, 4));
            // An hr is a full-width 1 px inset rule (dark top and left, light bottom and right) between its paragraphs.
            string html = Alt(".html", "<html><body style=\"font-family: 'DejaVu Sans'\"><p>A</p><hr><p>B</p></body></html>", TransformSourceKind.Html, 1);
            Assert.Contains("<path path-data=\"M 6.75,813.49914 L 6,814.24914 L 589.27559,814.24914 L 588.52559,813.49914 Z\" fill=\"sRGB(0,0,0)\" />", html);
            Assert.Contains("<path path-data=\"M 6,812.74914 L 6.75,813.49914 L 588.52559,813.49914 L 589.27559,812.74914 Z\" fill=\"sRGB(0.5,0.5,0.5)\" />", html);
        }
    }
}
