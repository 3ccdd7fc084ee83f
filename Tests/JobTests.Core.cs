using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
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

        // A right-to-left block-container turned by 180 degrees has its first baseline as far
        // above its bottom edge as the unturned one has it below its top edge.
        [Fact]
        public void RightToLeftContainerTurnedHalfwayStartsAtItsBottomEdge()
        {
            double[] baselines = new double[2];
            for (int i = 0; i < 2; i++)
            {
                string page = SaveAsPdf(Place("b", "PDF", "<fo:root xmlns:fo='http://www.w3.org/1999/XSL/Format'><fo:layout-master-set>"
                    + "<fo:simple-page-master master-name='A' page-width='200pt' page-height='300pt'><fo:region-body/></fo:simple-page-master>"
                    + "</fo:layout-master-set><fo:page-sequence master-reference='A'><fo:flow flow-name='xsl-region-body'>"
                    + "<fo:block-container writing-mode='rl-tb' reference-orientation='" + (i * 180) + "' width='100pt' height='100pt'>"
                    + "<fo:block>One</fo:block><fo:block>Two</fo:block></fo:block-container></fo:flow></fo:page-sequence></fo:root>", "turned.fo"));
                Match turn = Regex.Match(page, @"-1 0 -0 -1 [-\d.]+ ([-\d.]+) cm");
                double y = double.Parse(Regex.Match(page, @"[-\d.]+ ([-\d.]+) Td\n/\w+ [\d.]+ Tf\n\(One\)Tj").Groups[1].Value, CultureInfo.InvariantCulture);
                baselines[i] = turn.Success ? double.Parse(turn.Groups[1].Value, CultureInfo.InvariantCulture) - y : y;
            }
            Assert.Equal(-100 - baselines[0], baselines[1], 2);
        }
    }
}
