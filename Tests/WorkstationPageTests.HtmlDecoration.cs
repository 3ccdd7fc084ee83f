using System.Text.RegularExpressions;
using Dalronia.Publisher;
using Xunit;

namespace Dalronia.Tests
{
    // HTML and XHTML text decoration lines and vertical-align edges, laid out by the Workstation's format job.
    public partial class WorkstationPageTests
    {
        [Fact]
        public void HtmlTextDecorationDrawsLines()
        {
            const string body = "<body style=\"font-family: 'DejaVu Sans'\"><p><u>under <b>bold</b></u> <a href=\"x\">link</a> <a name=\"n\">name</a> <s>s</s> "
                + "<strike>strike</strike> <span style=\"text-decoration: line-through\">lt</span> <span style=\"text-decoration: overline\">over</span></p></body></html>";
            string html = Alt(".html", "<html>" + body, TransformSourceKind.Html, 1);
            // Baseline at 826.61. The underline at the font's underline position runs on under the space and the bold
            // text inside <u>, and under the link; <a name> has none.
            Assert.Contains("<path path-data=\"M 6,826.41222 L 60.05762,826.41222\" stroke=\"sRGB(0,0,0)\" stroke-line-width=\"0.43945\" />", html);
            Assert.Contains("<path path-data=\"M 63.23633,826.41222 L 80.92188,826.41222\"", html);
            // s, strike and line-through at half the x-height, the overline at the cap height.
            Assert.Contains("<path path-data=\"M 115.63867,829.34191 L 120.84863,829.34191\"", html);
            Assert.Contains("<path path-data=\"M 124.02734,829.34191 L 151.99121,829.34191\"", html);
            Assert.Contains("<path path-data=\"M 155.16992,829.34191 L 161.86914,829.34191\"", html);
            Assert.Contains("<path path-data=\"M 165.04785,833.89758 L 187.34766,833.89758\"", html);
            Assert.Equal(6, Regex.Matches(html, "<path ").Count);
            Assert.Equal(html, Alt(".xhtml", "<html xmlns=\"http://www.w3.org/1999/xhtml\">" + body, TransformSourceKind.Xhtml, 1));
        }

        [Fact]
        public void HtmlVerticalAlignTopAndBottomAlignWithTheLineAndTheText()
        {
            const string body = "<body style=\"font-family: 'DejaVu Sans'\"><p>A <span style=\"font-size: 40px\">Big</span> <span style=\"vertical-align: top\">top</span> "
                + "<span style=\"vertical-align: bottom\">bot</span> <span style=\"vertical-align: text-top; font-size: 20px\">tt</span> "
                + "<span style=\"vertical-align: text-bottom; font-size: 20px\">tb</span></p></body></html>";
            string html = Alt(".html", "<html>" + body, TransformSourceKind.Html, 1);
            Assert.Matches("transform=\"1 0 0 1 [0-9.]+ 813.0968\" unicodes=\"Big\"", html);
            // top: the text's top at the line's top (Big's, 22.79 above the baseline); bottom: its bottom at the line's bottom (Big's g, 6.24 below).
            Assert.Matches("transform=\"1 0 0 1 [0-9.]+ 828.86828\" unicodes=\"top\"", html);
            Assert.Matches("transform=\"1 0 0 1 [0-9.]+ 806.99816\" unicodes=\"bot\"", html);
            // text-top/text-bottom: the 15 pt text's ascent and descent meet the 10 pt paragraph's (9.28 and 2.36).
            Assert.Matches("transform=\"1 0 0 1 [0-9.]+ 808.45568\" unicodes=\"tt\"", html);
            Assert.Matches("transform=\"1 0 0 1 [0-9.]+ 814.27599\" unicodes=\"tb\"", html);
            Assert.Equal(html, Alt(".xhtml", "<html xmlns=\"http://www.w3.org/1999/xhtml\">" + body, TransformSourceKind.Xhtml, 1));
        }
    }
}
