using System;
using System.Drawing;
using System.IO;
using System.Text;
using Dalronia.Core;
using Dalronia.Drawing.Gradients;
using Dalronia.Publisher;
using Dalronia.Publisher.Xml.Alt;
using Xunit;

namespace Dalronia.Tests
{
    // SVG paint through the two page writers: an SVG file laid out by the engine (the processor registered the
    // way the licence module registers it), its page written by the ALT writer and drawn by the GDI+ renderer.
    public class RenderTests
    {
        const string Svg = "<svg xmlns=\"http://www.w3.org/2000/svg\" xmlns:xlink=\"http://www.w3.org/1999/xlink\" width=\"200\" height=\"100\">";

        static string Alt(string svg, out Bitmap bitmap)
        {
            string path = Path.Combine(Path.GetTempPath(), "render-test-" + Guid.NewGuid() + ".svg");
            File.WriteAllText(path, Svg + svg + "</svg>");
            Security.Load(null);
            APEngine engine = new APEngine(false);
            PipelineConfigurator.Configure(engine, 0x0004);
            using (PublishDocument document = engine.CreateDocument(new PublisherSection()))
            {
                document.Append(engine.Load(path, TransformSourceKind.Xml));
                MemoryStream png = new MemoryStream();
                new GdiPageRenderer(document.Document).Save(png, System.Drawing.Imaging.ImageFormat.Png, new Log(), 72);
                bitmap = new Bitmap(new MemoryStream(png.ToArray()));
                MemoryStream alt = new MemoryStream();
                new AltWriter(document.Document).Save(alt, new Log(), 72);
                return Encoding.UTF8.GetString(alt.ToArray());
            }
        }

        [Fact]
        public void LinearGradientFillIsRecordedAndDrawn()
        {
            Bitmap bitmap;
            string page = Alt("<defs><linearGradient id=\"g\"><stop offset=\"0\" stop-color=\"red\"/><stop offset=\"1\" stop-color=\"blue\"/>"
                + "</linearGradient></defs><rect x=\"10\" y=\"10\" width=\"80\" height=\"40\" fill=\"url(#g)\"/>", out bitmap);
            // The gradient is a colour-space resource; its end stops' missing outer colours take the stop's own colour.
            Assert.Contains("fill=\"{CS1}\"", page);
            Assert.Matches("<gradient id=\"CS1\" [^>]*stops=\"0 sRGB\\(1,0,0\\) sRGB\\(1,0,0\\);.*sRGB\\(0,0,1\\) sRGB\\(0,0,1\\)\"", page);
            // An opaque gradient is painted opaque: red at the rectangle's left edge (outside it the page stays white).
            Color left = bitmap.GetPixel(12, 30);
            Assert.True(left.R > 200 && left.G < 30 && left.B < 80, left.ToString());
            Assert.Equal(Color.White.ToArgb(), bitmap.GetPixel(5, 30).ToArgb());
        }

        [Fact]
        public void MissingImagePlaceholderIsDrawnInTheWritersDefaultColour()
        {
            Bitmap bitmap;
            string page = Alt("<image x=\"10\" y=\"10\" width=\"40\" height=\"40\" xlink:href=\"missing-image.png\"/>", out bitmap);
            // The placeholder's frame takes the default stroke colour, which is in the sRGB space.
            Assert.Contains("stroke=\"sRGB(0,0,0)\"", page);
            Assert.Contains("stroke=\"sRGB(1,0,0)\"", page);
            Color cross = bitmap.GetPixel(29, 30);
            Assert.True(cross.R > 200 && cross.G < 100, cross.ToString());
        }

        [Fact]
        public void PatternFillIsRecordedAsATilingPattern()
        {
            Bitmap bitmap;
            string page = Alt("<defs><pattern id=\"p\" width=\"10\" height=\"10\" patternUnits=\"userSpaceOnUse\"><rect width=\"5\" height=\"5\" fill=\"green\"/>"
                + "</pattern></defs><rect x=\"10\" y=\"10\" width=\"80\" height=\"40\" fill=\"url(#p)\"/>", out bitmap);
            Assert.Contains("fill=\"{CS1}\"", page);
            Assert.Contains("<pattern id=\"CS1\" ", page);
            Assert.Contains("<path path-data=\"M 0,75 L 3.75,75 L 3.75,71.25 L 0,71.25 Z\" fill=\"sRGB(0,0.50196,0)\" />", page);
        }

        [Fact]
        public void PdfWriterPaintsAGradientFillWithAShadingPattern()
        {
            string path = Path.Combine(Path.GetTempPath(), "render-test-" + Guid.NewGuid() + ".svg");
            File.WriteAllText(path, Svg + "<defs><linearGradient id=\"g\"><stop offset=\"0\" stop-color=\"red\"/><stop offset=\"1\" stop-color=\"blue\"/>"
                + "</linearGradient></defs><rect x=\"10\" y=\"10\" width=\"80\" height=\"40\" fill=\"url(#g)\"/></svg>");
            Security.Load(null);
            APEngine engine = new APEngine(false);
            PipelineConfigurator.Configure(engine, 0x0004);
            using (PublishDocument document = engine.CreateDocument(new PublisherSection()))
            {
                document.Append(engine.Load(path, TransformSourceKind.Xml));
                MemoryStream pdf = new MemoryStream();
                new Dalronia.Pdf.PdfDocumentWriter(document.Document).Save(pdf, new Log(), 72);
                string text = Encoding.GetEncoding("iso-8859-1").GetString(pdf.ToArray());
                Assert.Matches("/Pattern\\s*<<\\s*/C0 ", text);
                Assert.Matches("/PatternType 2\\s*/Matrix \\[80 0 0 40 7.5 27.5\\]", text);
                Assert.Contains("/ShadingType 2", text);
                // The stops' colour space is written too (an object left empty breaks the file).
                Assert.DoesNotMatch("\\d+ 0 obj\\s*(\\d+ 0 obj|xref)", text);
            }
        }
    }
}
