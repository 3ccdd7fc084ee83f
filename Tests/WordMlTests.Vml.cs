using System.IO;
using System.Text;
using Dalronia.Core;
using Dalronia.Publisher;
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

        [Fact]
        public void VmlRectAndPathShapeAreFilledAndStrokedInThePdf()
        {
            // A v:rect with its fill and stroke colours and weight, a v:roundrect; a v:shape whose v:path (in its 200 x 100 coordsize) fills
            // its 100 x 50 pt style box, with the colours of its v:fill and v:stroke.
            string path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".xml");
            File.WriteAllText(path, Start + "<w:p><w:r><w:pict xmlns:v=\"urn:schemas-microsoft-com:vml\"><v:rect style=\"width:100pt;height:50pt\" fillcolor=\"red\" "
                + "strokecolor=\"blue\" strokeweight=\"2pt\"/><v:shape style=\"width:100pt;height:50pt\" coordsize=\"200,100\"><v:path v=\"m0,0l200,0,100,100xe\"/>"
                + "<v:fill color=\"lime\"/><v:stroke color=\"#800080\" weight=\"3pt\"/></v:shape><v:roundrect style=\"width:100pt;height:50pt\"/></w:pict></w:r></w:p>" + End);
            Security.Load(null);
            APEngine engine = new APEngine(false);
            PipelineConfigurator.Configure(engine, 0x0002 | 0x0004 | 0x0008 | 0x0010 | 0x1000 | 0x8000);
            MemoryStream pdf = new MemoryStream();
            using (PublishDocument document = engine.CreateDocument(new PublisherSection()))
            {
                document.Append(engine.Load(path, TransformSourceKind.Office2003Xml));
                new Dalronia.Pdf.PdfDocumentWriter(document.Document).Save(pdf, new Log(), 72);
            }
            string text = Encoding.ASCII.GetString(pdf.ToArray());
            // Each shape is a form: the rect filled red, stroked blue 2 pt wide; the triangle (y up) filled lime, stroked purple 3 pt wide.
            Assert.Matches("1 0 0 rg\\s+0 0 1 RG\\s+2 w\\s[^B]*\\s0 0 100 50 re\\s+B", text);
            // The roundrect's corners are curves of its default arcsize (0.2 of half its shorter side).
            Assert.Contains("95 0 l\n97.76 0 100 2.24 100 5 c\n100 45 l", text);
            Assert.Matches("0 1 0 rg\\s+0.50196 0 0.50196 RG\\s+3 w\\s[^B]*\\s0 50 m\\s+100 50 l\\s+50 0 l\\s+h\\s+B", text);
        }
    }
}
