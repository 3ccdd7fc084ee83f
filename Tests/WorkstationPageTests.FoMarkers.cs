using System.Text.RegularExpressions;
using Dalronia.Publisher;
using Xunit;

namespace Dalronia.Tests
{
    // XSL-FO markers and footnotes through the Workstation's format job (the helpers of WorkstationPageTests).
    public partial class WorkstationPageTests
    {
        [Fact]
        public void MarkersReachTheHeaderAndFootnotesStandAtTheFootOfTheBody()
        {
            const string note = "<fo:footnote><fo:inline>{0}</fo:inline><fo:footnote-body><fo:block>FOOTNOTE-BODY {0}</fo:block></fo:footnote-body></fo:footnote>";
            string fo = "<fo:root xmlns:fo=\"http://www.w3.org/1999/XSL/Format\"><fo:layout-master-set><fo:simple-page-master master-name=\"A4\" page-width=\"210mm\" page-height=\"297mm\" margin=\"20mm\">"
                + "<fo:region-body margin-top=\"15mm\"/><fo:region-before extent=\"10mm\"/></fo:simple-page-master></fo:layout-master-set><fo:page-sequence master-reference=\"A4\" font-family=\"DejaVu Sans\">"
                + "<fo:static-content flow-name=\"xsl-region-before\"><fo:block>HEAD <fo:retrieve-marker retrieve-class-name=\"chap\"/></fo:block></fo:static-content><fo:flow flow-name=\"xsl-region-body\">"
                + "<fo:block><fo:marker marker-class-name=\"chap\">CHAPTER-ONE</fo:marker>Chapter one text" + string.Format(note, 1) + " goes on.</fo:block>"
                + "<fo:block>More" + string.Format(note, 2) + "</fo:block>"
                + "<fo:block space-before=\"640pt\"><fo:marker marker-class-name=\"chap\">CHAPTER-TWO</fo:marker>Chapter two text</fo:block>"
                + "<fo:block break-before=\"page\">Page three</fo:block></fo:flow></fo:page-sequence></fo:root>";
            string[] pages = Regex.Split(Alt(".fo", fo, TransformSourceKind.XslFo, 3), "<page ");
            // Page 1: the marker is not printed in the flow; the header retrieves it; the note's "1" stays in the line.
            Assert.Contains("<text transform=\"1 0 0 1 56.69291 -108.49482\" unicodes=\"Chapteronetext\"", pages[1]);
            Assert.Contains("<text transform=\"1 0 0 1 147.91362 -108.49482\" unicodes=\"goeson.\"", pages[1]);
            Assert.Contains("<text transform=\"1 0 0 1 88.25053 -65.97514\" unicodes=\"CHAPTER-ONE\"", pages[1]);
            // The bodies stack at the foot of the body region (its bottom at 785.2 pt), the first above the second.
            Assert.Contains("<text transform=\"1 0 0 1 56.69291 -771.19783\" unicodes=\"FOOTNOTE-BODY1\"", pages[1]);
            Assert.Contains("<text transform=\"1 0 0 1 56.69291 -782.83845\" unicodes=\"FOOTNOTE-BODY2\"", pages[1]);
            // The block 640 pt down fits above the page's foot but not above its footnotes: it opens page 2,
            // whose header takes its marker; page 3, without a marker, carries it over.
            Assert.Contains("unicodes=\"Chaptertwotext\"", pages[2]);
            Assert.Contains("<text transform=\"1 0 0 1 88.25053 -65.97514\" unicodes=\"CHAPTER-TWO\"", pages[2]);
            Assert.Contains("<text transform=\"1 0 0 1 88.25053 -65.97514\" unicodes=\"CHAPTER-TWO\"", pages[3]);
            Assert.DoesNotContain("CHAPTER-ONE", pages[2] + pages[3]);
        }
    }
}
