using Dalronia.Publisher;
using Xunit;

namespace Dalronia.Tests
{
    // HTML and XHTML table captions: the caption is laid out as a centred block above its table,
    // as wide as the table, with the table's top margin above the caption.
    public partial class WorkstationPageTests
    {
        [Fact]
        public void HtmlCaptionStandsCentredAboveItsTable()
        {
            const string body = "<body style=\"font-family: 'DejaVu Sans'\"><table border=\"1\" width=\"100%\"><caption>CAPTION</caption><tr><td>A</td></tr></table></body></html>";
            string html = Alt(".html", "<html>" + body, TransformSourceKind.Html, 1);
            // CAPTION (44.24 pt wide, 275.51-319.75) is centred over the frame (5.63-588.90) on the first
            // line; the frame's top side (823.13) stands just below the caption line, then the cell text.
            Assert.Contains("<text transform=\"1 0 0 1 275.50645 826.60754\" unicodes=\"CAPTION\"", html);
            Assert.Contains("<path path-data=\"M 6.375,822.37984 L 5.625,823.12984 L 588.90059,823.12984 L 588.15059,822.37984 Z\" fill=\"sRGB(0.5,0.5,0.5)\" />", html);
            Assert.Contains("<text transform=\"1 0 0 1 8.9886 811.97831\" unicodes=\"A\"", html);
            Assert.Equal(html, Alt(".xhtml", "<html xmlns=\"http://www.w3.org/1999/xhtml\">" + body, TransformSourceKind.Xhtml, 1));
        }

        [Fact]
        public void HtmlCaptionIsAsWideAsItsNarrowTable()
        {
            const string body = "<body style=\"font-family: 'DejaVu Sans'\"><p>Before</p><table border=\"1\"><caption>CAP</caption><tr><td>AAAAAAAAAAAA</td></tr></table>" +
                "<table border=\"1\"><caption>CAPTION</caption><tr><td>A</td></tr></table></body></html>";
            string html = Alt(".html", "<html>" + body, TransformSourceKind.Html, 1);
            // CAP (41.23-61.08) is centred over its shrink-to-fit table (box 6-96.30, frame 5.63-95.93),
            // not over the page; the paragraph's and the table's 10 pt margins meet above the caption
            // (caption top 814.24), and the frame (801.49) follows the caption line.
            Assert.Contains("<text transform=\"1 0 0 1 41.22606 804.96691\" unicodes=\"CAP\"", html);
            Assert.Contains("<path path-data=\"M 6.375,800.73921 L 5.625,801.48921 L 95.93064,801.48921 L 95.18064,800.73921 Z\" fill=\"sRGB(0.5,0.5,0.5)\" />", html);
            // CAPTION, wider than A, widens its table (frame 5.63-49.89) and stays on one line.
            Assert.Contains("<text transform=\"1 0 0 1 6 765.70846\" unicodes=\"CAPTION\"", html);
            Assert.Contains("<path path-data=\"M 6.375,761.48076 L 5.625,762.23076 L 49.8877,762.23076 L 49.1377,761.48076 Z\" fill=\"sRGB(0.5,0.5,0.5)\" />", html);
            Assert.Equal(html, Alt(".xhtml", "<html xmlns=\"http://www.w3.org/1999/xhtml\">" + body, TransformSourceKind.Xhtml, 1));
        }
    }
}
