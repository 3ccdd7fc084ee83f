/*
 * Both tests lay out "hello world" under text-transform capitalize, once through HtmlAndXhtml and
 * once as a one-page FO document through Alt. Each expects the glyph run HelloWorld: each word's
 * first letter raised, the rest left in lower case.
 */
using Dalronia.Publisher;
using Xunit;

namespace Dalronia.Tests
{
    // text-transform: capitalize in HTML and XSL-FO (the helpers of WorkstationPageTests).
    public partial class WorkstationPageTests
    {
        [Fact]
        public void CapitalizeUppercasesOnlyTheFirstLetterOfEachWord()
        {
            string html = HtmlAndXhtml("<p style=\"text-transform: capitalize\">hello world</p>");
            Assert.Contains("unicodes=\"HelloWorld\"", html);
        }

        [Fact]
        public void FoCapitalizeUppercasesOnlyTheFirstLetterOfEachWord()
        {
            string alt = Alt(".fo", Fo("<fo:block font-family=\"DejaVu Sans\" text-transform=\"capitalize\">hello world</fo:block>"), TransformSourceKind.XslFo, 1);
            Assert.Contains("unicodes=\"HelloWorld\"", alt);
        }
    }
}
