using System;
using System.IO;
using System.Text;
using Dalronia.Core;
using Dalronia.Drawing;
using Dalronia.Drawing.Document;
using Dalronia.Drawing.Document.Rendering;
using Dalronia.Drawing.Document.Vml;
using Xunit;

namespace Dalronia.Tests
{
    public partial class DrawingTests
    {
        // Reads a VML drawing in a domain of its own: the VML schema is built once per process, on the names of the
        // first VML reader, and a later reader finds none of its elements.
        public class VmlReader : MarshalByRefObject
        {
            public string Bounds(string vml)
            {
                ProgressTracker tracker = new ProgressTracker();
                TiffDocument document = new TiffDocument(new FontProvider(null, tracker, new Settings()), new DocumentMerger(), "TIFF");
                Dalronia.Drawing.Document.Image image = new VmlImageFormat().CreateThumbnail(Source.Create(new MemoryStream(Encoding.UTF8.GetBytes(vml)), "file:///drawing.vml"), document);
                return image == null ? null : image[0].Bounds.Left + " " + image[0].Bounds.Bottom + " " + image[0].Bounds.Right + " " + image[0].Bounds.Top;
            }
        }

        [Fact]
        public void VmlPolylineWithoutPointsIsDrawnAlongItsDefaultLine()
        {
            // No points: the line from 0,0 to 10,10 gives the group its box.
            AppDomain domain = AppDomain.CreateDomain("vml", null, AppDomain.CurrentDomain.SetupInformation);
            try
            {
                VmlReader reader = (VmlReader)domain.CreateInstanceAndUnwrap(typeof(VmlReader).Assembly.FullName, typeof(VmlReader).FullName);
                Assert.Equal("0 0 10 10", reader.Bounds("<v:group xmlns:v='urn:schemas-microsoft-com:vml'><v:polyline strokecolor='blue'/></v:group>"));
            }
            finally
            {
                AppDomain.Unload(domain);
            }
        }
    }
}
