/*
 * Each test lays out one page source through Alt and checks its glyph runs and paths, by page
 * label or by whether they appear.
 */
using System.Text.RegularExpressions;
using Dalronia.Publisher;
using Xunit;

namespace Dalronia.Tests
{
    // HTML pages with named page rules and hidden captions, and an SVG gradient under a fill opacity,
    // laid out by the Workstation's format job.
    public partial class WorkstationPageTests
    {
        [Fact]
        public void HtmlPageRulesSharingANameStartTheNamedPage()
        {
            // Both rules carry the name wide, one with :first; together they define the page that
            // Two asks for.
            string html = Alt(".html", "<html><head><style>@page wide { margin: 1in } @page wide:first { margin: 2in }</style></head>"
                + "<body style=\"font-family: 'DejaVu Sans'\"><p>One</p><p style=\"page: wide\">Two</p></body></html>", TransformSourceKind.Html, 2);
            // The paragraph that asks for the named page opens a page of its own.
            Assert.Matches("label=\"1\">\\s*<group>\\s*<text [^>]*unicodes=\"One\"", html);
            Assert.Matches("label=\"2\">\\s*<group>\\s*<text [^>]*unicodes=\"Two\"", html);
        }

        [Fact]
        public void HtmlNamedPageWithoutPageRulesStaysInTheFlow()
        {
            // With no @page rule for wide, page: wide opens no new page and both paragraphs are
            // still laid out.
            string html = Alt(".html", "<html><body style=\"font-family: 'DejaVu Sans'\"><p>One</p><p style=\"page: wide\">Two</p></body></html>", TransformSourceKind.Html, 1);
            Assert.Contains("unicodes=\"One\"", html);
            Assert.Contains("unicodes=\"Two\"", html);
        }

        [Fact]
        public void HtmlHiddenCaptionIsLeftOutOfItsTable()
        {
            // display: none on the caption drops its text entirely while the row and its cell
            // still lay out.
            string html = Alt(".html", "<html><body style=\"font-family: 'DejaVu Sans'\"><table border=\"1\"><caption style=\"display: none\">CAP</caption><tr><td>A</td></tr></table></body></html>", TransformSourceKind.Html, 1);
            Assert.Contains("unicodes=\"A\"", html);
            Assert.DoesNotContain("unicodes=\"CAP\"", html);
        }

        [Fact]
        public void SvgGradientFillTakesTheShapesFillOpacity()
        {
            string alt = Alt(".svg", "<svg xmlns=\"http://www.w3.org/2000/svg\" width=\"100\" height=\"100\"><defs><linearGradient id=\"g\"><stop offset=\"0\" stop-color=\"red\"/><stop offset=\"1\" stop-color=\"blue\"/></linearGradient></defs>"
                + "<rect width=\"50\" height=\"50\" fill=\"url(#g)\" fill-opacity=\"0.5\"/></svg>", TransformSourceKind.Svg, 1);
            // The SVG's 100 px height becomes 75 pt (× 0.75) with y turned upward, so the 50 × 50
            // rect spans 0 to 37.5 across and from (100 − 50) × 0.75 = 37.5 up to 75. The fill
            // names the gradient resource CS1 and keeps opacity 0.5.
            Assert.Contains("<path path-data=\"M 0,75 L 37.5,75 L 37.5,37.5 L 0,37.5 Z\" fill=\"{CS1}\" fill-opacity=\"0.5\" />", alt);
        }
    }
}
