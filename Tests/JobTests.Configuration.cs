using System;
using System.IO;
using Dalronia.Publisher;
using Xunit;

namespace Dalronia.Tests
{
    public partial class JobTests
    {
        // A configuration file with an element the publisher does not know, one that holds text,
        // before its section: the section after it still loads.
        [Fact]
        public void ConfigurationSectionAfterAnUnknownElementLoads()
        {
            string path = Path.Combine(Path.GetTempPath(), "p6j-" + Guid.NewGuid().ToString("N") + "-config.xml");
            File.WriteAllText(path, "<config><notes>Proofs for the printer</notes>"
                + "<section name='pdf-output'><property name='use-std-type1' value='true'/></section></config>");
            PublisherSection configuration = new APEngine(false).GetConfiguration(path);
            File.Delete(path);
            Assert.True(configuration.Pdf.UseStandardType1Fonts);
        }
    }
}
