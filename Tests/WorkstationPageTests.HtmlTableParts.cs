using System.Text.RegularExpressions;
using Dalronia.Publisher;
using Xunit;

namespace Dalronia.Tests
{
    // HTML and XHTML table parts: bgcolor on body, table and cells, and a cell spanning two rows in a border="1" table.
    public partial class WorkstationPageTests
    {
        [Fact]
        public void HtmlBgcolorFillsBodyTableAndCells()
        {
            const string body = "<body bgcolor=\"#00FFFF\" style=\"font-family: 'DejaVu Sans'\"><table border=\"1\" bgcolor=\"red\"><tr><td bgcolor=\"#FFFF00\">Y</td>"
                + "<td bgcolor=\"#FFFF00\" style=\"background-color: #0000FF\">B</td></tr></table></body></html>";
            string html = Alt(".html", "<html>" + body, TransformSourceKind.Html, 1);
            Assert.Contains("<path path-data=\"M 6,6 L 589.27559,6 L 589.27559,835.88976 L 6,835.88976 Z\" fill=\"sRGB(0,1,1)\" />", html);
            Assert.Contains("<path path-data=\"M 6,819.76624 L 30.17315,819.76624 L 30.17315,834.39546 L 6,834.39546 Z\" fill=\"sRGB(1,0,0)\" />", html);
            Assert.Contains("<path path-data=\"M 8.9886,819.76624 L 16.2163,819.76624 L 16.2163,834.39546 L 8.9886,834.39546 Z\" fill=\"sRGB(1,1,0)\" />", html);
            // The second cell's CSS background wins over its bgcolor.
            Assert.Single(Regex.Matches(html, "fill=\"sRGB\\(1,1,0\\)\""));
            Assert.Contains("<path path-data=\"M 19.2049,819.76624 L 27.18455,819.76624 L 27.18455,834.39546 L 19.2049,834.39546 Z\" fill=\"sRGB(0,0,1)\" />", html);
            Assert.Equal(html, Alt(".xhtml", "<html xmlns=\"http://www.w3.org/1999/xhtml\">" + body, TransformSourceKind.Xhtml, 1));
        }

        [Fact]
        public void HtmlRowspanCellIsFramedOverBothRows()
        {
            const string body = "<body style=\"font-family: 'DejaVu Sans'\"><table border=\"1\"><tr><td rowspan=\"2\">Two rows</td><td>A1</td></tr><tr><td>B1</td></tr></table></body></html>";
            string html = Alt(".html", "<html>" + body, TransformSourceKind.Html, 1);
            // The spanning cell's left side runs from its top (833.65) down through the first row (819.77)
            // and the second (805.88), where its bottom side closes it level with B1's; nothing is drawn
            // above the table (834.77) and no rule crosses the text (baseline 816.30).
            Assert.Contains("<path path-data=\"M 8.9886,832.90116 L 8.2386,833.65116 L 8.2386,819.76624 L 8.9886,819.76624 Z\" fill=\"sRGB(0,0,0)\" />", html);
            Assert.Contains("<path path-data=\"M 8.9886,819.76624 L 8.2386,819.76624 L 8.2386,805.88131 L 8.9886,806.63131 Z\" fill=\"sRGB(0,0,0)\" />", html);
            Assert.Contains("<path path-data=\"M 8.2386,805.88131 L 8.9886,806.63131 L 57.31005,806.63131 L 58.06005,805.88131 Z\" fill=\"sRGB(0.5,0.5,0.5)\" />", html);
            Assert.Contains("<path path-data=\"M 59.54865,805.88131 L 60.29865,806.63131 L 74.6406,806.63131 L 75.3906,805.88131 Z\" fill=\"sRGB(0.5,0.5,0.5)\" />", html);
            Assert.Contains("<text transform=\"1 0 0 1 8.9886 816.30432\" unicodes=\"Tworows\"", html);
            Assert.DoesNotMatch("path-data=\"[^\"]*,8(3[5-9]|[4-9]\\d)\\.", html);
            Assert.Equal(html, Alt(".xhtml", "<html xmlns=\"http://www.w3.org/1999/xhtml\">" + body, TransformSourceKind.Xhtml, 1));
        }
    }
}
