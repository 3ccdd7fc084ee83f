using System.Text.RegularExpressions;
using Dalronia.Publisher;
using Xunit;

namespace Dalronia.Tests
{
    // HTML and XHTML tables: border="1" frames every cell whose CSS sets no border of its own, whatever else its style sets.
    public partial class WorkstationPageTests
    {
        [Fact]
        public void HtmlTableBorderFramesStyledCells()
        {
            const string body = "<body style=\"font-family: 'DejaVu Sans'\"><table border=\"1\"><tr><td style=\"padding:3pt\">A</td><td style=\"border:1pt solid red\">B</td></tr></table></body></html>";
            string html = Alt(".html", "<html>" + body, TransformSourceKind.Html, 1);
            // The padded cell keeps its inset frame (left side 8.24-8.99, A 3 pt inside it): two grey sides
            // with the table's outset frame's two; the red cell keeps its own four sides.
            Assert.Contains("<path path-data=\"M 8.9886,832.40116 L 8.2386,833.15116 L 8.2386,814.51054 L 8.9886,815.26054 Z\" fill=\"sRGB(0,0,0)\" />", html);
            Assert.Contains("<text transform=\"1 0 0 1 11.9886 820.36894\" unicodes=\"A\"", html);
            Assert.Equal(4, Regex.Matches(html, "fill=\"sRGB\\(0.5,0.5,0.5\\)\"").Count);
            Assert.Equal(4, Regex.Matches(html, "stroke=\"sRGB\\(1,0,0\\)\" />").Count);
            Assert.Equal(html, Alt(".xhtml", "<html xmlns=\"http://www.w3.org/1999/xhtml\">" + body, TransformSourceKind.Xhtml, 1));
        }
    }
}
