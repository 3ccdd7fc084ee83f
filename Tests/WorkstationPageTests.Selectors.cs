/*
 * Lays out one HTML page styled by eight rules and checks each letter's fill, then lays out the
 * same markup as XHTML and requires identical output.
 */
using Dalronia.Core;
using Dalronia.Publisher;
using Xunit;

namespace Dalronia.Tests
{
    // CSS selectors in an HTML/XHTML <style> block: combinators, compound and attribute selectors, inherited colour.
    public partial class WorkstationPageTests
    {
        [Fact]
        public void CssSelectorsMatchAndColourIsInherited()
        {
            const string style = "<head><style>div div p { color: red } div > p.k { color: blue } .i p { color: yellow } ul li { color: lime }"
                + " h1 + p { color: aqua } .a.b { color: fuchsia } [title] { color: #008000 } #s { color: #000080 }</style></head>";
            const string body = "<body style=\"font-family: 'DejaVu Sans'\"><div><div><p>A</p></div><p class=\"k\">B</p></div><div class=\"i\"><div><p>C</p></div></div>"
                + "<ul><li>D</li></ul><h1>H</h1><p>E</p><p class=\"a b\">F</p><p title=\"t\">G</p><div id=\"s\"><p>I</p>J</div></body></html>";
            string html = Alt(".html", "<html>" + style + body, TransformSourceKind.Html, 1);
            string[] fills = { "A", "1,0,0", "B", "0,0,1", "C", "1,1,0", "D", "0,1,0", "E", "0,1,1", "F", "1,0,1", "G", "0,0.50196,0", "I", "0,0,0.50196", "J", "0,0,0.50196" };
            for (int i = 0; i < fills.Length; i += 2)
                Assert.Matches("unicodes=\"" + fills[i] + "\"[^>]* fill=\"sRGB\\(" + fills[i + 1] + "\\)\"", html);
            Assert.Equal(html, Alt(".xhtml", "<html xmlns=\"http://www.w3.org/1999/xhtml\">" + style + body, TransformSourceKind.Xhtml, 1));
        }
    }
}
