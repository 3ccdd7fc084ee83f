using System.Linq;
using System.Text.RegularExpressions;
using Dalronia.Publisher;
using Xunit;

namespace Dalronia.Tests
{
    // HTML list items' markers (the helpers of WorkstationPageTests).
    public partial class WorkstationPageTests
    {
        [Fact]
        public void HtmlListItemsGetTheirMarkers()
        {
            const string body = "<body style=\"font-family: 'DejaVu Sans'\"><ul><li>A<ul><li>B</li></ul></li></ul><ol><li>C</li><li>D</li></ol>"
                + "<ol style=\"list-style-type: lower-alpha\"><li>E</li></ol><ol style=\"list-style: upper-roman\"><li>F</li><li>G</li></ol>"
                + "<ul style=\"list-style-type: square\"><li>H</li></ul><ul style=\"list-style-type: none\"><li>I</li></ul></body></html>";
            string html = Alt(".html", "<html>" + body, TransformSourceKind.Html, 1);
            // Each marker stands in the list's 30 pt left margin, on its item's line; a nested ul takes circles, none draws no marker.
            string markers = string.Join(" ", Regex.Matches(html, "unicodes=\"([^\"]*)\"").Cast<Match>().Select(m => m.Groups[1].Value));
            Assert.Equal("● A ○ B 1. C 2. D a. E I. F II. G ■ H I", markers);
            Assert.Contains("<text transform=\"1 0 0 1 20.91699 826.60754\" unicodes=\"●\"", html);
            Assert.Equal(html, Alt(".xhtml", "<html xmlns=\"http://www.w3.org/1999/xhtml\">" + body, TransformSourceKind.Xhtml, 1));
        }
    }
}
