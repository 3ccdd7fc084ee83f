using Dalronia.Publisher;
using Xunit;

namespace Dalronia.Tests
{
    // The CSS margin shorthand on HTML and XHTML paragraphs (the helpers of WorkstationPageTests).
    public partial class WorkstationPageTests
    {
        [Fact]
        public void CssMarginShorthandSetsTheSidesOfParagraphs()
        {
            const string body = "<body style=\"font-family: 'DejaVu Sans'\"><p style=\"margin: 0\">One</p><p style=\"margin: 0\">Two</p><p style=\"margin: 25pt 0 0 0\">Three</p>"
                + "<p style=\"margin: 5pt 40pt\">Four</p><p style=\"margin: 0 20pt 30pt\">Five</p><p style=\"margin: 0 0 0 60pt\">Six</p></body></html>";
            string html = Alt(".html", "<html>" + body, TransformSourceKind.Html, 1);
            // margin: 0 sets the default 1em margins aside (Two right under One's 11.64 pt line); four values give Three 25 pt
            // above, two give Four 5 pt above and 40 pt at the left, three give Five 20 pt at the left and 30 pt below, four Six 60 pt at the left.
            foreach (string text in new[] { "6 814.96691\" unicodes=\"Two", "6 778.32629\" unicodes=\"Three", "46 761.68566\" unicodes=\"Four", "26 745.04504\" unicodes=\"Five", "66 703.40441\" unicodes=\"Six" })
                Assert.Contains("<text transform=\"1 0 0 1 " + text + "\"", html);
            Assert.Equal(html, Alt(".xhtml", "<html xmlns=\"http://www.w3.org/1999/xhtml\">" + body, TransformSourceKind.Xhtml, 1));
        }
    }
}
