using System.IO;
using System.Text;
using Dalronia.Core;
using Dalronia.Fonts.Callbacks;
using Dalronia.Publisher;
using Dalronia.Publisher.Xml.Alt;
using Xunit;

namespace Dalronia.Tests
{
    // XML whose XSLT gives HTML (the HTML transform step, HtmlTransformProcessor): laid out as the same page in an .html
    // file, through the HTML format's stream path and its default style sheet (the heading at 20 pt).
    public partial class WorkstationPageTests
    {
        private const string ListXsl = "<xsl:stylesheet version=\"1.0\" xmlns:xsl=\"http://www.w3.org/1999/XSL/Transform\"><xsl:output method=\"html\"/>"
            + "<xsl:template match=\"/list\"><html><body style=\"font-family: 'DejaVu Sans'\"><h1><xsl:value-of select=\"@title\"/></h1>"
            + "<xsl:for-each select=\"item\"><p><xsl:value-of select=\".\"/></p></xsl:for-each></body></html></xsl:template></xsl:stylesheet>";
        private const string ListXml = "<list title=\"Title\"><item>Hello world</item></list>";
        private const string ListHtml = "<html><body style=\"font-family: 'DejaVu Sans'\"><h1>Title</h1><p>Hello world</p></body></html>";

        [Fact]
        public void XmlWithStylesheetInstructionIsLaidOutAsItsHtmlResult()
        {
            string xsl = Path.GetRandomFileName() + ".xsl";
            File.WriteAllText(Path.Combine(Path.GetTempPath(), xsl), ListXsl);
            string alt = Alt(".xml", "<?xml-stylesheet type=\"text/xsl\" href=\"" + xsl + "\"?>" + ListXml, TransformSourceKind.DynamicXML, 1);
            Assert.Equal(Alt(".html", ListHtml, TransformSourceKind.Html, 1), alt);
        }

        [Fact]
        public void XmlWithItsChosenXsltIsLaidOutAsItsHtmlResult()
        {
            // The twin's engine puts DejaVu Sans in the tests' font folder.
            string html = Alt(".html", ListHtml, TransformSourceKind.Html, 1);
            string xml = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".xml"), xsl = Path.ChangeExtension(xml, ".xsl");
            File.WriteAllText(xml, ListXml);
            File.WriteAllText(xsl, ListXsl);
            Security.Load(null);
            APEngine engine = new APEngine(false);
            PipelineConfigurator.Configure(engine, 0x0002 | 0x0004 | 0x0008);
            engine.Processor.Pipeline.AddFolder(FontFolder.Create(Path.Combine(Path.GetTempPath(), "page-fonts-" + System.Diagnostics.Process.GetCurrentProcess().Id), engine.Processor.InputOptions, engine.Processor.Pipeline));
            // MergeJob's input of the kind XML + XSLT: loaded, its chosen stylesheet applied, appended.
            Document2 source = engine.Load(xml, TransformSourceKind.XmlXslt);
            source.Transform(xsl, new Context());
            using (PublishDocument document = engine.CreateDocument(new PublisherSection()))
            {
                document.Append(source);
                MemoryStream alt = new MemoryStream();
                new AltWriter(document.Document).Save(alt, new Log(), 72);
                Assert.Equal(html, Encoding.UTF8.GetString(alt.ToArray()));
            }
        }
    }
}
