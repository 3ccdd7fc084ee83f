using System.IO;
using System.Text;
using Dalronia.Publisher;
using Dalronia.Publisher.Xml.Alt;
using Xunit;

namespace Dalronia.Tests
{
    public partial class WorkstationPageTests
    {
        [Fact]
        public void AltNamesAStandardFont()
        {
            MemoryStream alt = new MemoryStream();
            // No font folder: the text falls to the standard Helvetica, which has no file.
            using (PublishDocument document = Publish(".fo", Fo("<fo:block>Hello world</fo:block>"), TransformSourceKind.XslFo, false))
                new AltWriter(document.Document).Save(alt, new Log(), 72);
            Assert.Contains("<font id=\"Font1\" font-name=\"Helvetica\" />", Encoding.UTF8.GetString(alt.ToArray()));
        }
    }
}
