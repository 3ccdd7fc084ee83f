using Dalronia.Publisher;
using Xunit;

namespace Dalronia.Tests
{
    // CSS and FO outset/inset/groove/ridge borders in a named, hex or rgb() colour: the sRGB colour drawn in a lighter and a darker shade.
    public partial class WorkstationPageTests
    {
        [Fact]
        public void OutsetAndInsetBordersShadeTheirColour()
        {
            const string light = " fill=\"sRGB(0.75098,0.75098,0.75098)\" />", dark = " fill=\"sRGB(0.25098,0.25098,0.25098)\" />";
            const string body = "<body style=\"font-family: 'DejaVu Sans'\"><table style=\"border: 6pt outset gray\"><tr><td style=\"border: 3pt ridge #808080\">A</td>"
                + "<td style=\"border: 3pt inset rgb(128,128,128)\">B</td></tr></table></body></html>";
            string html = Alt(".html", "<html>" + body, TransformSourceKind.Html, 1);
            // The table's outset top side light, its bottom dark; the inset cell's right side light, the ridge cell's inner top dark.
            Assert.Contains("<path path-data=\"M 9,829.14546 L 3,835.14546 L 52.65557,835.14546 L 46.65557,829.14546 Z\"" + light, html);
            Assert.Contains("<path path-data=\"M 3,806.27194 L 9,812.27194 L 46.65557,812.27194 L 52.65557,806.27194 Z\"" + dark, html);
            Assert.Contains("<path path-data=\"M 48.16697,831.40116 L 45.16697,828.40116 L 45.16697,816.76054 L 48.16697,813.76054 Z\"" + light, html);
            Assert.Contains("<path path-data=\"M 16.4886,828.40116 L 14.9886,829.90116 L 28.57372,829.90116 L 27.07372,828.40116 Z\"" + dark, html);
            Assert.Equal(html, Alt(".xhtml", "<html xmlns=\"http://www.w3.org/1999/xhtml\">" + body, TransformSourceKind.Xhtml, 1));
            string fo = Alt(".fo", Fo("<fo:block font-family=\"DejaVu Sans\" border=\"6pt inset rgb(128,128,128)\">B</fo:block><fo:table><fo:table-body><fo:table-row>"
                + "<fo:table-cell border=\"6pt outset gray\"><fo:block>A</fo:block></fo:table-cell><fo:table-cell border=\"6pt groove #808080\"><fo:block>C</fo:block></fo:table-cell>"
                + "</fo:table-row></fo:table-body></fo:table>"), TransformSourceKind.XslFo, 1);
            // The inset block's top side dark, its bottom light; the outset cell's left side light, the groove cell's inner bottom dark.
            Assert.Contains("<path path-data=\"M 56.69291,-62.69291 L 56.69291,-56.69291 L 538.58268,-56.69291 L 532.58268,-62.69291 F 0\"" + dark, fo);
            Assert.Contains("<path path-data=\"M 56.69291,-80.33354 L 62.69291,-74.33354 L 538.58268,-74.33354 L 538.58268,-80.33354 F 0\"" + light, fo);
            Assert.Contains("<path path-data=\"M 59.69291,-83.33354 L 53.69291,-83.33354 L 53.69291,-99.33354 L 59.69291,-93.33354 F 0\"" + light, fo);
            Assert.Contains("<path path-data=\"M 75.36291,-94.83354 L 82.58291,-94.83354\" stroke=\"sRGB(0.25098,0.25098,0.25098)\"", fo);
        }
    }
}
