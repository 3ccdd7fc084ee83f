using Dalronia.Publisher;
using Xunit;

namespace Dalronia.Tests
{
    // HTML and XHTML table captions: the caption is laid out as a centred block above its table.
    public partial class WorkstationPageTests
    {
        [Fact]
        public void HtmlCaptionStandsCentredAboveItsTable()
        {
            const string body = "<body style=\"font-family: 'DejaVu Sans'\"><table border=\"1\" width=\"100%\"><caption>CAPTION</caption><tr><td>A</td></tr></table></body></html>";
            string html = Alt(".html", "<html>" + body, TransformSourceKind.Html, 1);
            // CAPTION (44.24 pt wide, 275.51-319.75) is centred over the frame (5.63-588.90) on the first
            // line; the frame's top side (813.13) and the cell text stand below it.
            Assert.Contains("<text transform=\"1 0 0 1 275.50645 826.60754\" unicodes=\"CAPTION\"", html);
            Assert.Contains("<path path-data=\"M 6.375,812.37984 L 5.625,813.12984 L 588.90059,813.12984 L 588.15059,812.37984 Z\" fill=\"sRGB(0.5,0.5,0.5)\" />", html);
            Assert.Contains("<text transform=\"1 0 0 1 8.9886 801.97831\" unicodes=\"A\"", html);
            Assert.Equal(html, Alt(".xhtml", "<html xmlns=\"http://www.w3.org/1999/xhtml\">" + body, TransformSourceKind.Xhtml, 1));
        }
    }
}
