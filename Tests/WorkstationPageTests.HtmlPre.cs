using System.IO;
using Dalronia.Pdf;
using Dalronia.Publisher;
using Xunit;

namespace Dalronia.Tests
{
    // Preserved spaces at a line start: pre in HTML and XHTML, white-space="pre" in XSL-FO (the helpers of WorkstationPageTests).
    public partial class WorkstationPageTests
    {
        private static string PdfPage(string extension, string content, TransformSourceKind kind)
        {
            MemoryStream pdf = new MemoryStream();
            using (PublishDocument document = Publish(extension, content, kind, true))
                new Dalronia.Pdf.PdfDocumentWriter(document.Document).Save(pdf, new Log(), 1);
            Dalronia.Pdf.Document read = PdfFactory.Load(new MemoryStream(pdf.ToArray()));
            return new StreamReader(read.Writer[0].Contents.GetStream(0).GetDecodedStream(), System.Text.Encoding.GetEncoding(28591)).ReadToEnd();
        }

        [Fact]
        public void PreKeepsTheWidthOfLeadingSpaces()
        {
            string body = "<body style=\"font-family: 'DejaVu Sans'\"><pre>  two\n    four</pre></body></html>";
            foreach (string page in new[] { PdfPage(".html", "<html>" + body, TransformSourceKind.Html),
                PdfPage(".xhtml", "<html xmlns=\"http://www.w3.org/1999/xhtml\">" + body, TransformSourceKind.Xhtml) })
            {
                // Each line starts at the 6 pt margin with its spaces, so the monospace words stand 2 and 4 spaces in.
                Assert.Contains("6 829.59976 Td\n/F0 10 Tf\n(  two) Tj0 -7.86 Td\n(    four) Tj", page.Replace("\r", ""));
            }
            string fo = Alt(".fo", Fo("<fo:block font-family=\"DejaVu Sans\" white-space=\"pre\">  two\n    four</fo:block>"), TransformSourceKind.XslFo, 1);
            // The 20 mm margin (56.69291 pt) and two or four spaces of 3.17871 pt.
            Assert.Contains("<text transform=\"1 0 0 1 63.05034 -65.97514\" unicodes=\"two\"", fo);
            Assert.Contains("<text transform=\"1 0 0 1 69.40776 -77.61576\" unicodes=\"four\"", fo);
        }
    }
}
