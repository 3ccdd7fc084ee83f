using System.IO;
using System.Text;
using Dalronia.Core;
using Dalronia.Publisher;
using Dalronia.Publisher.Xml.Alt;
using Dalronia.Xml.Svg;
using Xunit;

namespace Dalronia.Tests
{
    // The SVG input format: the engine's processor registered the way the licence module registers it, an SVG
    // file appended to a document and laid out as one page, whose drawing the ALT writer then records.
    public class SvgTests
    {
        [Fact]
        public void SvgShapesAreLaidOutOnAPageOfTheDrawingsSize()
        {
            string path = Path.Combine(Path.GetTempPath(), "svg-test.svg");
            File.WriteAllText(path, "<svg xmlns=\"http://www.w3.org/2000/svg\" width=\"200\" height=\"100\">"
                + "<rect x=\"10\" y=\"10\" width=\"80\" height=\"40\" fill=\"red\"/>"
                + "<circle cx=\"150\" cy=\"50\" r=\"30\" stroke=\"blue\" fill=\"none\"/></svg>");
            Security.Load(null);
            APEngine engine = new APEngine(false);
            engine.Processor.RegisterXmlFormat(new SvgProcessor(engine.Processor));
            using (PublishDocument document = engine.CreateDocument(new PublisherSection()))
            {
                document.Append(engine.Load(path, TransformSourceKind.Xml));
                Assert.Equal(1, document.PageCount);
                // 200 x 100 pixels at 96 per inch are 150 x 75 points; SVG's y runs down, the page's up.
                Assert.Equal(150f, document.GetPageBounds(0).Width);
                Assert.Equal(75f, document.GetPageBounds(0).Height);
                MemoryStream alt = new MemoryStream();
                new AltWriter(document.Document).Save(alt, new Log(), 72);
                string page = Encoding.UTF8.GetString(alt.ToArray());
                Assert.Contains("<path path-data=\"M 7.5,67.5 L 67.5,67.5 L 67.5,37.5 L 7.5,37.5 Z\" fill=\"(1,0,0)\" />", page);
                Assert.Contains("<path path-data=\"R 112.5,37.5 22.5\" stroke=\"(0,0,1)\"", page);
            }
        }
    }
}
