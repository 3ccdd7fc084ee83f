using Dalronia.Publisher;
using Xunit;

namespace Dalronia.Tests
{
    // Table rows hold their cells' borders and spacing: FO separate and collapsed borders, FO header rows and the last column, HTML and XHTML cell frames.
    public partial class WorkstationPageTests
    {
        [Fact]
        public void TableRowsHoldTheirCellsBordersAroundTheText()
        {
            string rows = "<fo:table-column column-width=\"100pt\"/><fo:table-body>"
                + "<fo:table-row><fo:table-cell border=\"1pt solid red\"><fo:block>A1</fo:block></fo:table-cell></fo:table-row>"
                + "<fo:table-row><fo:table-cell border=\"1pt solid blue\"><fo:block>A2</fo:block></fo:table-cell></fo:table-row></fo:table-body></fo:table><fo:block>After</fo:block></fo:block>";
            string separate = Alt(".fo", Fo("<fo:block font-family=\"DejaVu Sans\"><fo:table border-collapse=\"separate\" border-separation=\"4pt\">" + rows), TransformSourceKind.XslFo, 1);
            // A1's line runs 59.69-71.33: its after side lies just below, A2's before side 4 pt further, the last row's after side below A2's line.
            Assert.Contains("<path path-data=\"M 61.69291,-71.83354 L 155.69291,-71.83354\" stroke=\"sRGB(1,0,0)\" />", separate);
            Assert.Contains("<path path-data=\"M 61.69291,-76.83354 L 155.69291,-76.83354\" stroke=\"sRGB(0,0,1)\" />", separate);
            Assert.Contains("<text transform=\"1 0 0 1 61.69291 -86.61576\" unicodes=\"A2\"", separate);
            Assert.Contains("<path path-data=\"M 61.69291,-89.47416 L 155.69291,-89.47416\" stroke=\"sRGB(0,0,1)\" />", separate);
            Assert.Contains("<text transform=\"1 0 0 1 56.69291 -104.25639\" unicodes=\"After\"", separate);
            // Collapsed: the shared side is centred between A1's line (ending at 68.83) and A2's (starting at 69.83).
            string collapse = Alt(".fo", Fo("<fo:block font-family=\"DejaVu Sans\"><fo:table>" + rows), TransformSourceKind.XslFo, 1);
            Assert.Contains("<path path-data=\"M 57.19291,-69.33354 L 156.69291,-69.33354\" stroke=\"sRGB(1,0,0)\" />", collapse);
            Assert.Contains("<text transform=\"1 0 0 1 57.19291 -79.11576\" unicodes=\"A2\"", collapse);

            const string body = "<body style=\"font-family: 'DejaVu Sans'\"><table border=\"1\"><tr><td style=\"border: 2pt solid red\">A</td></tr><tr><td>C</td></tr></table><p>After</p></body></html>";
            string html = Alt(".html", "<html>" + body, TransformSourceKind.Html, 1);
            // A's line runs 830.40-818.76 inside its red frame; C's inset frame (814.52-802.88 inside) stands 1.5 pt (the cell spacing) lower.
            Assert.Contains("<text transform=\"1 0 0 1 10.2386 821.11894\" unicodes=\"A\"", html);
            Assert.Contains("<path path-data=\"M 8.2386,817.76054 L 21.31802,817.76054\" stroke=\"sRGB(1,0,0)\" stroke-line-width=\"2\" />", html);
            Assert.Contains("<path path-data=\"M 8.9886,814.52194 L 8.2386,815.27194 L 8.2386,802.13131 L 8.9886,802.88131 Z\" fill=\"sRGB(0,0,0)\" />", html);
            Assert.Contains("<text transform=\"1 0 0 1 8.9886 805.23971\" unicodes=\"C\"", html);
            Assert.Equal(html, Alt(".xhtml", "<html xmlns=\"http://www.w3.org/1999/xhtml\">" + body, TransformSourceKind.Xhtml, 1));
        }

        [Fact]
        public void SeparateHeaderRowsAndTheLastColumnHoldTheirCellsText()
        {
            string alt = Alt(".fo", Fo("<fo:block font-family=\"DejaVu Sans\"><fo:table border-collapse=\"separate\" border-separation=\"4pt\" border=\"1pt solid black\">"
                + "<fo:table-column column-width=\"100pt\"/><fo:table-column column-width=\"100pt\"/><fo:table-header><fo:table-row>"
                + "<fo:table-cell border=\"1pt solid blue\"><fo:block>H1</fo:block></fo:table-cell><fo:table-cell border=\"1pt solid blue\"><fo:block>H2</fo:block></fo:table-cell>"
                + "</fo:table-row></fo:table-header><fo:table-body><fo:table-row><fo:table-cell border=\"1pt solid red\"><fo:block>A1</fo:block></fo:table-cell>"
                + "<fo:table-cell border=\"1pt solid red\"><fo:block text-align=\"end\">B1</fo:block></fo:table-cell></fo:table-row></fo:table-body></fo:table></fo:block>"), TransformSourceKind.XslFo, 1);
            // H1's line runs 59.69-71.33: the header's after side lies just below it, A1's before side 4 pt further.
            Assert.Contains("<path path-data=\"M 62.69291,-71.83354 L 156.69291,-71.83354\" stroke=\"sRGB(0,0,1)\" />", alt);
            Assert.Contains("<path path-data=\"M 62.69291,-76.83354 L 156.69291,-76.83354\" stroke=\"sRGB(1,0,0)\" />", alt);
            // A1 starts past the table's border and spacing, its start side just before it; B1 ends at 256.69, its end side just after.
            Assert.Contains("<text transform=\"1 0 0 1 62.69291 -86.61576\" unicodes=\"A1\"", alt);
            Assert.Contains("<path path-data=\"M 62.19291,-76.33354 L 62.19291,-89.97416\" stroke=\"sRGB(1,0,0)\" />", alt);
            Assert.Contains("<text transform=\"1 0 0 1 243.47026 -86.61576\" unicodes=\"B1\"", alt);
            Assert.Contains("<path path-data=\"M 257.19291,-76.33354 L 257.19291,-89.97416\" stroke=\"sRGB(1,0,0)\" />", alt);
        }
    }
}
