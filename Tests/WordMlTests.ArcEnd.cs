using System.IO;
using Dalronia.Core;
using Dalronia.Publisher;
using Dalronia.Publisher.Xps.Signing;
using Xunit;
using ZipArchive = Zip.Archive.ZipArchive;

namespace Dalronia.Tests
{
    public partial class WordMlTests
    {
        [Fact]
        public void VmlArcInTheXpsEndsAtItsEndAngle()
        {
            // A v:arc from 0 to 90 degrees (the top right quarter of a 100 x 50 pt ellipse) ends at the ellipse's right,
            // level with its centre: in 1/96 inch from the form's corner, 66.67 right of the centre at 1,34.33 (as the
            // PDF's arc ends at 100 25).
            string path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".xml");
            File.WriteAllText(path, Start + Pict + "<v:arc style=\"width:100pt;height:50pt\" startangle=\"0\" endangle=\"90\" filled=\"f\"/></w:pict></w:r></w:p>" + End);
            Security.Load(null);
            APEngine engine = new APEngine(false);
            PipelineConfigurator.Configure(engine, 0x0002 | 0x0004 | 0x0008 | 0x0010 | 0x1000 | 0x8000);
            MemoryStream xps = new MemoryStream();
            using (PublishDocument document = engine.CreateDocument(new PublisherSection()))
            {
                document.Append(engine.Load(path, TransformSourceKind.Office2003Xml));
                new XpsWriter(document.Document).Save(xps, new Log(), 1);
            }
            ZipArchive package = new ZipArchive(new MemoryStream(xps.ToArray()));
            string page = new StreamReader(package.GetInputStream(package.GetEntry("Documents/1/Pages/1.fpage"))).ReadToEnd();
            Assert.Matches("M 1,34.33333 A [-0-9.]+ [-0-9.]+ 0 0 0 67.66667 34.33333\"", page);
        }
    }
}
