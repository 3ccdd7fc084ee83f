using Xunit;

namespace Dalronia.Tests
{
    public partial class WordMlTests
    {
        [Fact]
        public void WordMlPictureIsDrawnFromItsBinDataOnItsOwnLine()
        {
            // A picture as Word 2003 writes it: a shapetype, the PNG (2 x 2 pixels) in w:binData, and the v:shape whose
            // v:imagedata names it by its wordml: name; then a paragraph of text.
            string page = Render("<w:p><w:r><w:pict xmlns:v=\"urn:schemas-microsoft-com:vml\" xmlns:o=\"urn:schemas-microsoft-com:office:office\">"
                + "<v:shapetype id=\"_x0000_t75\" coordsize=\"21600,21600\" o:spt=\"75\" filled=\"f\" stroked=\"f\"><v:stroke joinstyle=\"miter\"/>"
                + "<v:path o:extrusionok=\"f\" gradientshapeok=\"t\" o:connecttype=\"rect\"/><o:lock v:ext=\"edit\" aspectratio=\"t\"/></v:shapetype>"
                + "<w:binData w:name=\"wordml://1.png\">iVBORw0KGgoAAAANSUhEUgAAAAIAAAACCAIAAAD91JpzAAAAEElEQVR4nGP4z8AARAwQCgAf7gP9i18U1AAAAABJRU5ErkJggg==</w:binData>"
                + "<v:shape id=\"_x0000_i1025\" type=\"#_x0000_t75\" style=\"width:100pt;height:50pt\"><v:imagedata src=\"wordml://1.png\" o:title=\"red\"/>"
                + "</v:shape></w:pict></w:r></w:p><w:p><w:r><w:rPr><w:rFonts w:ascii=\"DejaVu Sans\"/></w:rPr><w:t>Below</w:t></w:r></w:p>", 1);
            // The shape's style box (100 x 50 pt) at the left margin, its top at the top margin (792 - 72), the bitmap (1.5 pt
            // at 96 dpi) scaled into it.
            Assert.Contains("<form form-link=\"{Form1}\" bbox=\"72 670 100 50\" />", page);
            Assert.Contains("<group transform=\"66.66667 0 0 33.33333 0 0\">", page);
            // The picture's line is as tall as the picture: the next paragraph begins under it (baseline one ascent lower).
            Assert.Contains("<text transform=\"1 0 0 1 72 660.7549\" unicodes=\"Below\"", page);
        }
    }
}
