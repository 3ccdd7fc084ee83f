using System.Text.RegularExpressions;
using Dalronia.Publisher;
using Xunit;

namespace Dalronia.Tests
{
    // HTML and XHTML table rows: a row's background (bgcolor or CSS) shows under its cells.
    public partial class WorkstationPageTests
    {
        [Fact]
        public void HtmlRowBackgroundFillsItsCells()
        {
            const string body = "<body style=\"font-family: 'DejaVu Sans'\"><table border=\"1\"><tr bgcolor=\"#FFFF00\"><td>Y</td><td bgcolor=\"#0000FF\">B</td></tr>"
                + "<tr style=\"background-color: yellow\"><td>S</td><td style=\"background-color: red\">R</td></tr></table></body></html>";
            string html = Alt(".html", "<html>" + body, TransformSourceKind.Html, 1);
            // The first cell of each row takes its row's yellow; the second cell's own colour wins.
            Assert.Contains("<path path-data=\"M 8.9886,819.76624 L 16.45556,819.76624 L 16.45556,834.39546 L 8.9886,834.39546 Z\" fill=\"sRGB(1,1,0)\" />", html);
            Assert.Contains("<path path-data=\"M 8.9886,805.13701 L 16.45556,805.13701 L 16.45556,819.76624 L 8.9886,819.76624 Z\" fill=\"sRGB(1,1,0)\" />", html);
            Assert.Equal(2, Regex.Matches(html, "fill=\"sRGB\\(1,1,0\\)\"").Count);
            Assert.Contains("<path path-data=\"M 19.44416,819.76624 L 27.5117,819.76624 L 27.5117,834.39546 L 19.44416,834.39546 Z\" fill=\"sRGB(0,0,1)\" />", html);
            Assert.Contains("<path path-data=\"M 19.44416,805.13701 L 27.5117,805.13701 L 27.5117,819.76624 L 19.44416,819.76624 Z\" fill=\"sRGB(1,0,0)\" />", html);
            Assert.Equal(html, Alt(".xhtml", "<html xmlns=\"http://www.w3.org/1999/xhtml\">" + body, TransformSourceKind.Xhtml, 1));
        }
    }
}
