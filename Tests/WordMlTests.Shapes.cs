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
