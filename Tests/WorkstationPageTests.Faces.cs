/*
 * Publishes HTML and XSL-FO with no font folder and writes each as PDF. The /BaseFont names in the
 * file then show whether bold and italic requests reached the matching standard-font faces.
 */
using System.IO;
using System.Text;
using Dalronia.Core;
using Dalronia.Publisher;
using Xunit;

namespace Dalronia.Tests
{
    public partial class WorkstationPageTests
    {
        [Fact]
        public void AliasedFamiliesKeepTheirStandardFaceStyles()
        {
            // No font folder: "Times New Roman", "Arial" and "Courier New" take the matching face of the standard fonts.
            string fo = FacesPdf(".fo", Fo("<fo:block font-family=\"Times New Roman\" font-weight=\"bold\" font-style=\"italic\">a</fo:block>"
                + "<fo:block font-family=\"Times New Roman\" font-style=\"italic\">b</fo:block><fo:block font-family=\"Arial\" font-weight=\"bold\">c</fo:block>"
                + "<fo:block font-family=\"Courier New\" font-style=\"italic\">d</fo:block>"), TransformSourceKind.XslFo);
            foreach (string face in new[] { "Times-BoldItalic", "Times-Italic", "Helvetica-Bold", "Courier-Oblique" })
                Assert.Contains("/BaseFont /" + face + "\r", fo);
            // No plain Times face is written, so each Times New Roman block got its styled face.
            Assert.DoesNotContain("/BaseFont /Times-Roman", fo);
            // HTML's default Times: the style sheet's italic reaches the font as its bold does.
            string html = FacesPdf(".html", "<html><body><p><b>a</b> <i>b</i> <b><i>c</i></b></p></body></html>", TransformSourceKind.Html);
            // The trailing carriage return in the match keeps "Times-Bold" from being satisfied by
            // "Times-BoldItalic".
            foreach (string face in new[] { "Times-Bold", "Times-Italic", "Times-BoldItalic" })
                Assert.Contains("/BaseFont /" + face + "\r", html);
        }

        /// <summary>
        /// Decoding as ASCII turns bytes above 127 into question marks, which leaves the font
        /// names, all ASCII, intact.
        /// </summary>
        private static string FacesPdf(string extension, string content, TransformSourceKind kind)
        {
            MemoryStream pdf = new MemoryStream();
            using (PublishDocument document = Publish(extension, content, kind, false))
                new Dalronia.Pdf.PdfDocumentWriter(document.Document).Save(pdf, new Log(), 1);
            return Encoding.ASCII.GetString(pdf.ToArray());
        }
    }
}
