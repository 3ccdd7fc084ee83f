using Dalronia.Publisher;
using Xunit;

namespace Dalronia.Tests
{
    // line-height is inherited: a length as its element computed it, a number by each block's own font size, HTML and XHTML.
    public partial class WorkstationPageTests
    {
        [Fact]
        public void AnAncestorsLineHeightSetsTheDistanceOfTheLines()
        {
            const string text = "one two three four five six seven eight nine ten eleven twelve thirteen fourteen fifteen sixteen"
                + " seventeen eighteen nineteen twenty twentyone twentytwo";
            string div = HtmlAndXhtml("<div style=\"line-height: 30pt\"><p>" + text + "</p><p style=\"font-size: 12pt\">" + text + "</p></div>");
            // A length on a div: the lines of its 10 pt p and of its 12 pt p stand 30 pt apart.
            Assert.Contains("<text transform=\"1 0 0 1 6 817.42785\" unicodes=\"onetwo", div);
            Assert.Contains("<text transform=\"1 0 0 1 6 787.42785\" unicodes=\"nineteen", div);
            Assert.Contains("<text transform=\"1 0 0 1 6 744.73547\" unicodes=\"onetwo", div);
            Assert.Contains("<text transform=\"1 0 0 1 6 714.73547\" unicodes=\"seventeen", div);
            string body = "<body style=\"font-family: 'DejaVu Sans'; line-height: 1.5\"><h1>" + text + "</h1><p>" + text + "</p></body></html>";
            string html = Alt(".html", "<html>" + body, TransformSourceKind.Html, 1);
            Assert.Equal(html, Alt(".xhtml", "<html xmlns=\"http://www.w3.org/1999/xhtml\">" + body, TransformSourceKind.Xhtml, 1));
            // A number on body: times each block's own font size, 30 pt apart in the 20 pt h1, 15 pt in the 10 pt p.
            Assert.Contains("<text transform=\"1 0 0 1 6 813.96594\" unicodes=\"onetwo", html);
            Assert.Contains("<text transform=\"1 0 0 1 6 783.96594\" unicodes=\"twelve", html);
            Assert.Contains("<text transform=\"1 0 0 1 6 753.96594\" unicodes=\"eighteen", html);
            Assert.Contains("<text transform=\"1 0 0 1 6 721.52785\" unicodes=\"onetwo", html);
            Assert.Contains("<text transform=\"1 0 0 1 6 706.52785\" unicodes=\"nineteen", html);
        }
    }
}
