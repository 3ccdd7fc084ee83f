using System.IO;
using System.Text;
using Dalronia.Core;
using Dalronia.Publisher;
using Xunit;

namespace Dalronia.Tests
{
    public partial class WordMlTests
    {
        private const string Pict = "<w:p><w:r><w:pict xmlns:v=\"urn:schemas-microsoft-com:vml\" xmlns:o=\"urn:schemas-microsoft-com:office:office\">";

        [Fact]
        public void VmlShapeThatDrawsNothingLeavesTheRestOfThePage()
        {
            // A v:shape with neither a path nor a type draws nothing: its line keeps the shape's size, the page is saved
            // without a form for it.
            string body = "<w:p><w:r><w:t>Above</w:t></w:r></w:p>" + Pict + "<v:shape style=\"width:100pt;height:40pt\" fillcolor=\"red\"/></w:pict></w:r></w:p>";
            string page = Render(body, 1);
            Assert.Contains("unicodes=\"Above\"", page);
            Assert.DoesNotContain("<form", page);
            Assert.Contains("/Count 1", SavePdf(body));
        }

        [Fact]
        public void VmlShapetypeLinePolylineArcAndGroupAreDrawnInThePdf()
        {
            // A text box and a triangle whose paths are their v:shapetype's (in its 21600 coordsize); a line, a polyline, an arc;
            // a group whose coordsize (100 x 50) is its 100 x 50 pt box, holding a rect.
            string pdf = SavePdf(Pict + "<v:shapetype id=\"_x0000_t202\" coordsize=\"21600,21600\" o:spt=\"202\" path=\"m,l,21600r21600,l21600,xe\"/>"
                + "<v:shape type=\"#_x0000_t202\" style=\"width:150pt;height:40pt\" fillcolor=\"yellow\" strokecolor=\"blue\"><v:textbox><w:txbxContent><w:p><w:r>"
                + "<w:t>Boxed</w:t></w:r></w:p></w:txbxContent></v:textbox></v:shape><v:shapetype id=\"tri\" coordsize=\"21600,21600\" path=\"m10800,l21600,21600,,21600xe\"/>"
                + "<v:shape type=\"#tri\" style=\"width:100pt;height:40pt\" fillcolor=\"red\"/><v:line from=\"0,0\" to=\"100pt,50pt\" strokecolor=\"blue\"/>"
                + "<v:polyline points=\"0,0 50pt,40pt 100pt,0\" filled=\"f\"/><v:arc style=\"width:100pt;height:50pt\" startangle=\"0\" endangle=\"90\"/>"
                + "<v:group style=\"width:100pt;height:50pt\" coordsize=\"100,50\"><v:rect style=\"width:50;height:25\" fillcolor=\"lime\"/></v:group></w:pict></w:r></w:p>");
            // The text box filled yellow and stroked blue; the triangle (y up) filled red.
            Assert.Matches("1 1 0 rg\\s+0 0 1 RG\\s[^B]*\\s0 40 m\\s+0 0 l\\s+150 0 l\\s+150 40 l\\s+h\\s+B", pdf);
            Assert.Matches("1 0 0 rg\\s[^B]*\\s50 40 m\\s+100 0 l\\s+0 0 l\\s+h\\s+B", pdf);
            // The line from the top left to the bottom right, the polyline stroked only, the arc's top right quarter.
            Assert.Matches("0 0 1 RG\\s[^B]*\\s0 50 m\\s+100 0 l\\s+B", pdf);
            Assert.Matches("0 40 m\\s+50 0 l\\s+100 40 l\\s+S", pdf);
            Assert.Matches("50 50 m\\s+77.61424 50 100 38.80712 100 25 c\\s+B", pdf);
            // The group's rect: 50 x 25 of its 100 x 50 coordinates, at its top left.
            Assert.Matches("0 1 0 rg\\s[^B]*\\s0 25 50 25 re\\s+B", pdf);
        }

        // The document with the given body, as the PDF writer saves it (the shapes' forms are uncompressed streams).
        private static string SavePdf(string body)
        {
            string path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".xml");
            File.WriteAllText(path, Start + body + End);
            Security.Load(null);
            APEngine engine = new APEngine(false);
            PipelineConfigurator.Configure(engine, 0x0002 | 0x0004 | 0x0008 | 0x0010 | 0x1000 | 0x8000);
            MemoryStream pdf = new MemoryStream();
            using (PublishDocument document = engine.CreateDocument(new PublisherSection()))
            {
                document.Append(engine.Load(path, TransformSourceKind.Office2003Xml));
                new Dalronia.Pdf.PdfDocumentWriter(document.Document).Save(pdf, new Log(), 72);
            }
            return Encoding.ASCII.GetString(pdf.ToArray());
        }
    }
}
