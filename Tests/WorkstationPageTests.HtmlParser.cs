using Dalronia.Publisher;
using Xunit;

namespace Dalronia.Tests
{
    // The HTML reader on input that office tools and editors write: characters beyond the basic plane, undeclared
    // prefixes, an unknown meta charset and a bare ampersand at the start of a text or right before a tag.
    public partial class WorkstationPageTests
    {
        private static string HtmlPage(string head, string body)
        {
            return Alt(".html", "<html><head>" + head + "</head><body style=\"font-family: 'DejaVu Sans'\">" + body + "</body></html>", TransformSourceKind.Html, 1);
        }

        [Fact]
        public void HtmlCharacterBeyondTheBasicPlaneIsReadWithTheTextAroundIt()
        {
            // U+1D400 is four bytes in UTF-8 and two chars once decoded.
            string html = HtmlPage("", "<p>before \U0001D400 after</p>");
            Assert.Matches("unicodes=\"before[^\"]*after\"", html);
        }

        [Fact]
        public void HtmlElementWithAnUndeclaredPrefixIsDroppedAndItsTextKept()
        {
            string html = HtmlPage("", "<p>one <o:p>two</o:p> three</p>");
            Assert.Contains("unicodes=\"one\"", html);
            Assert.Contains("unicodes=\"two\"", html);
            Assert.Contains("unicodes=\"three\"", html);
        }

        [Fact]
        public void HtmlMetaCharsetThePlatformDoesNotKnowKeepsTheDecoder()
        {
            string html = HtmlPage("<meta http-equiv=\"Content-Type\" content=\"text/html; charset=x-no-such-charset\">", "<p>text</p>");
            Assert.Contains("unicodes=\"text\"", html);
        }

        [Fact]
        public void HtmlTextStartingWithAnAmpersandThatIsNoEntityKeepsIt()
        {
            string html = HtmlPage("", "<p>&foo bar</p>");
            Assert.Contains("<text transform=\"1 0 0 1 6 826.60754\" unicodes=\"&amp;foobar\"", html);
        }

        [Fact]
        public void HtmlAmpersandThatIsNoEntityRightBeforeATagLeavesTheTagMarkup()
        {
            string html = HtmlPage("", "<p>x &foo<b>bold</b> y</p>");
            Assert.Contains("unicodes=\"x&amp;foo\"", html);
            Assert.Contains("<text transform=\"1 0 0 1 38.65137 826.60754\" unicodes=\"bold\"", html);
            Assert.DoesNotContain("&lt;b&gt;", html);
        }
    }
}
