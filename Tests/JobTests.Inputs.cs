using System;
using System.IO;
using System.Drawing;
using System.Drawing.Imaging;
using Dalronia.Pdf;
using Xunit;

namespace Dalronia.Tests
{
    public partial class JobTests
    {
        // An fo:external-graphic JPEG that stores no resolution (JFIF density units 0) is drawn
        // by StreamImage at 96 dpi, as Windows' GDI+ reports it: 96 x 48 pixels are 72 x 36
        // points, and the text after it stands on the same line.
        [Fact]
        public void JpegWithoutResolutionIsPlacedAt96Dpi()
        {
            MemoryStream jpeg = new MemoryStream();
            using (Bitmap bitmap = new Bitmap(96, 48))
            {
                bitmap.Save(jpeg, ImageFormat.Jpeg);
            }
            byte[] bytes = jpeg.ToArray();
            bytes[13] = 0; // JFIF density units: none, so no resolution is stored
            string path = Path.Combine(Path.GetTempPath(), "p6j-" + Guid.NewGuid().ToString("N") + ".jpg");
            File.WriteAllBytes(path, bytes);
            MemoryStream file = new MemoryStream();
            try
            {
                Place("b", "PDF", "<fo:root xmlns:fo='http://www.w3.org/1999/XSL/Format'><fo:layout-master-set>"
                    + "<fo:simple-page-master master-name='A' page-width='200pt' page-height='300pt'><fo:region-body/></fo:simple-page-master>"
                    + "</fo:layout-master-set><fo:page-sequence master-reference='A'><fo:flow flow-name='xsl-region-body'><fo:block>"
                    + "<fo:external-graphic src='url(" + path + ")'/>After</fo:block></fo:flow></fo:page-sequence></fo:root>", "image.fo").Save(file, "", null, false);
            }
            finally
            {
                File.Delete(path);
            }
            // The image XObject is DCT-coded; only the page content is read back.
            string page = Text(PdfFactory.Load(new MemoryStream(file.ToArray())).Writer[0].Contents.GetStream(0).GetDecodedStream());
            Assert.Contains("72 0 0 36 0 -36 cm /form0 Do", page);
            Assert.Contains("72 -36 Td\n/HF0 10 Tf\n(After)Tj", page);
        }

        // A Word 2003 XML document that declares no vml prefix is read (WRAnalyzer's default
        // prefixes include v), and a bold run drawn with a stroked, synthetic bold font moves the
        // text position within the text object, in its line after the plain run.
        [Fact]
        public void WordMlBoldRunStandsInItsLine()
        {
            string page = SaveAsPdf(Place("d", "PDF", "<?xml version='1.0'?><w:wordDocument xmlns:w='http://schemas.microsoft.com/office/word/2003/wordml'>"
                + "<w:body><w:p><w:r><w:t>Plain </w:t></w:r><w:r><w:rPr><w:b/></w:rPr><w:t>BoldRun</w:t></w:r></w:p></w:body></w:wordDocument>", "bold.xml"));
            Assert.Matches(@"\(Plain \)Tj\n[\d.]+ w\n2 Tr\n[\d.]+ 0 Td\n\(BoldRun\)Tj", page);
        }
    }
}
