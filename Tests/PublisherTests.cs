using System;
using System.IO;
using Dalronia.Core;
using Dalronia.Publisher;
using Xunit;

namespace Dalronia.Tests
{
    // The Workstation's format job through its engine (MergeJob: CreateDocument, Load, Append, Save), with
    // the input format registered on the document publisher the way the licence module registers it.
    public class PublisherTests
    {
        [Fact]
        public void FormatJobFindsTheRegisteredFormatAndTheOutputStopsAtTheLicence()
        {
            string path = Path.Combine(Path.GetTempPath(), "publisher-test.mml");
            File.WriteAllText(path, "<math xmlns=\"http://www.w3.org/1998/Math/MathML\"><mi>x</mi><mo>+</mo><mn>1</mn></math>");
            Security.Load(null);
            APEngine engine = new APEngine(false);
            PipelineConfigurator.Configure(engine, 0x8000);
            using (PublishDocument document = engine.CreateDocument(new PublisherSection()))
            {
                // The root element picks the registered MathML format, which draws a formula only as a
                // placeholder inside a page's image box: a formula file alone is refused.
                Exception unsupported = Assert.ThrowsAny<Exception>(() => document.Append(engine.Load(path, TransformSourceKind.Xml)));
                Assert.Equal("File has invalid or unsupported format.", unsupported.Message);
                Assert.Equal(0, document.PageCount);
                // The edition query for PDF output goes to the licence module, which the project does not hold.
                Exception refused = Assert.ThrowsAny<Exception>(() => document.Save(OutputFormatFlag.Pdf, new MemoryStream(), new Context(), 72));
                Assert.Equal("Invalid or expired licence.", refused.Message);
            }
        }
    }
}
