using Dalronia.Publisher;
using Xunit;

namespace Dalronia.Tests
{
    // Line height, line feeds in pre and br, text in blockquote, ins and del in a line, HTML and XHTML (the helpers of WorkstationPageTests).
    public partial class WorkstationPageTests
    {
        private static string HtmlAndXhtml(string body)
        {
            body = "<body style=\"font-family: 'DejaVu Sans'\">" + body + "</body></html>";
            string html = Alt(".html", "<html>" + body, TransformSourceKind.Html, 1);
            Assert.Equal(html, Alt(".xhtml", "<html xmlns=\"http://www.w3.org/1999/xhtml\">" + body, TransformSourceKind.Xhtml, 1));
            return html;
        }

        [Fact]
        public void LineHeightSetsTheDistanceOfTheLines()
        {
            string html = HtmlAndXhtml("<p style=\"line-height: 30pt\">one two three four five six seven eight nine ten eleven twelve thirteen fourteen fifteen sixteen"
                + " seventeen eighteen nineteen twenty twentyone twentytwo</p><p>next</p>");
            // The 10 pt lines (ascent 9.28, descent 2.36) stand 30 pt apart, with half the leading (9.18 pt) above the first.
            Assert.Contains("<text transform=\"1 0 0 1 6 817.42785\" unicodes=\"onetwo", html);
            Assert.Contains("<text transform=\"1 0 0 1 6 787.42785\" unicodes=\"nineteen", html);
            // Half the leading below the last line, then the 10 pt margin and a normal line.
            Assert.Contains("<text transform=\"1 0 0 1 6 756.60754\" unicodes=\"next\"", html);
        }

        [Fact]
        public void LineFeedsInPreAndBrBreakTheLineAndPrintNothing()
        {
            string html = HtmlAndXhtml("<pre>first\nsecond\nthird</pre><p>a<br/>b</p>");
            Assert.Contains("<text transform=\"1 0 0 1 6 829.59976\" unicodes=\"first\"", html);
            Assert.Contains("<text transform=\"1 0 0 1 6 821.73976\" unicodes=\"second\"", html);
            Assert.Contains("<text transform=\"1 0 0 1 6 793.02754\" unicodes=\"a\"", html);
            Assert.Contains("<text transform=\"1 0 0 1 6 781.38691\" unicodes=\"b\"", html);
            Assert.DoesNotContain("&#xA;", html);
        }

        [Fact]
        public void BlockquoteTextIsKeptAndInsAndDelStayInTheirLine()
        {
            string html = HtmlAndXhtml("<blockquote>Quoted text</blockquote><p>Before <ins>inserted</ins> and <del>deleted</del> after.</p>");
            // The blockquote's text stands 40px (30 pt) in from the body's margin.
            Assert.Contains("<text transform=\"1 0 0 1 36 826.60754\" unicodes=\"Quotedtext\"", html);
            Assert.Contains("<text transform=\"1 0 0 1 42.09375 804.96691\" unicodes=\"inserted\"", html);
            Assert.Contains("<text transform=\"1 0 0 1 83.10449 804.96691\" unicodes=\"and\"", html);
            Assert.Contains("<text transform=\"1 0 0 1 146.12695 804.96691\" unicodes=\"after.\"", html);
        }
    }
}
