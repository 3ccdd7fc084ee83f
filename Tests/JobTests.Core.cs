using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using Xunit;

namespace Dalronia.Tests
{
    public partial class JobTests
    {
        // A block whose background image is a data URI (a source with no parent document) is laid
        // out and saved with its text.
        [Fact]
        public void BlockWithADataUriBackgroundImageIsSaved()
        {
            MemoryStream png = new MemoryStream();
            using (Bitmap bitmap = new Bitmap(4, 4))
            {
                bitmap.Save(png, ImageFormat.Png);
            }
            string page = SaveAsPdf(Place("b", "PDF", "<fo:root xmlns:fo='http://www.w3.org/1999/XSL/Format'><fo:layout-master-set>"
                + "<fo:simple-page-master master-name='A' page-width='200pt' page-height='300pt'><fo:region-body/></fo:simple-page-master>"
                + "</fo:layout-master-set><fo:page-sequence master-reference='A'><fo:flow flow-name='xsl-region-body'>"
                + "<fo:block background-image='url(data:image/png;base64," + Convert.ToBase64String(png.ToArray()) + ")'>Text</fo:block>"
                + "</fo:flow></fo:page-sequence></fo:root>", "background.fo"));
            Assert.Contains("(Text)Tj", page);
        }

        // A settings file whose property has no name still loads, and its named settings apply.
        [Fact]
        public void SettingsFileWithAnUnnamedPropertyLoads()
        {
            Xml2PDF.Xml2PdfOptions settings = SettingsFile("<section name='page'><property value='1'/><property name='width' value='300pt'/></section>");
            Assert.Equal(300, settings.Page.Width, 3);
        }
    }
}
