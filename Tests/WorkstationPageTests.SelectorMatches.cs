/*
 * Each style turns matching paragraphs red, sRGB(1,0,0), while the others keep the default black,
 * sRGB(0,0,0); the assertions read this from each glyph run's fill.
 */
using Dalronia.Publisher;
using Xunit;

namespace Dalronia.Tests
{
    // CSS attribute and :lang selectors in an HTML <style> block that match a language code given whole.
    public partial class WorkstationPageTests
    {
        [Fact]
        public void DashMatchSelectorMatchesTheExactValue()
        {
            string html = Alt(".html", "<html><head><style>[lang|=en] { color: red }</style></head>"
                + "<body style=\"font-family: 'DejaVu Sans'\"><p lang=\"en\">A</p><p lang=\"en-GB\">B</p><p lang=\"enx\">C</p></body></html>", TransformSourceKind.Html, 1);
            Assert.Matches("unicodes=\"A\"[^>]* fill=\"sRGB\\(1,0,0\\)\"", html);
            Assert.Matches("unicodes=\"B\"[^>]* fill=\"sRGB\\(1,0,0\\)\"", html);
            // "enx" begins with "en" but has no hyphen after it, so |=en leaves it black, while
            // "en-GB" matches by its prefix.
            Assert.Matches("unicodes=\"C\"[^>]* fill=\"sRGB\\(0,0,0\\)\"", html);
        }

        [Fact]
        public void LangSelectorMatchesTheSameLanguage()
        {
            string html = Alt(".html", "<html><head><style>p:lang(en) { color: red }</style></head>"
                + "<body style=\"font-family: 'DejaVu Sans'\"><p lang=\"en\">A</p><p lang=\"de\">B</p></body></html>", TransformSourceKind.Html, 1);
            Assert.Matches("unicodes=\"A\"[^>]* fill=\"sRGB\\(1,0,0\\)\"", html);
            // :lang(en) picks the en paragraph only; the de paragraph stays black.
            Assert.Matches("unicodes=\"B\"[^>]* fill=\"sRGB\\(0,0,0\\)\"", html);
        }
    }
}
