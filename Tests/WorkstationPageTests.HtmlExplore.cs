using System;
using System.IO;
using Dalronia.Core;
using Dalronia.Publisher;
using Xunit;

namespace Dalronia.Tests
{
    // HTML and XHTML pages as users write them: an <img> with no size, CSS colours followed by white space.
    public partial class WorkstationPageTests
    {
        [Fact]
        public void HtmlImageWithNoSizeTakesItsOwnSize()
        {
            // A 16x12 pixel PNG beside the page, named with a leading 'u' that is no url(.
            string png = "u" + Path.GetRandomFileName() + ".png";
            File.WriteAllBytes(Path.Combine(Path.GetTempPath(), png), Convert.FromBase64String(
                "iVBORw0KGgoAAAANSUhEUgAAABAAAAAMCAIAAADkharWAAAAHElEQVR4nGP4/78BK2LAiUakBoYGrIgBFxqJGgBglx9QfVR6NQAAAABJRU5ErkJggg=="));
            string body = "<body style=\"font-family: 'DejaVu Sans'\"><p><img src=\"" + png + "\"/></p><p>after</p></body></html>";
            string html = Alt(".html", "<html>" + body, TransformSourceKind.Html, 1);
            // The image drawn 12x9 pt (its 16x12 px), the next paragraph below it; the PDF is written.
            Assert.Contains("<form form-link=\"{Form1}\" bbox=\"6 826.608 12 9\" />", html);
            Assert.Contains("<text transform=\"1 0 0 1 6 804.96691\" unicodes=\"after\"", html);
            Assert.Equal(html, Alt(".xhtml", "<html xmlns=\"http://www.w3.org/1999/xhtml\">" + body, TransformSourceKind.Xhtml, 1));
            using (PublishDocument document = Publish(".html", "<html>" + body, TransformSourceKind.Html, true))
                new Dalronia.Pdf.PdfDocumentWriter(document.Document).Save(new MemoryStream(), new Log(), 1);
        }

        [Fact]
        public void CssColourFollowedBySpaceIsRead()
        {
            const string body = "<body style=\"font-family: 'DejaVu Sans'\"><p>A</p><p style=\"color: #0000ff \">B</p></body></html>";
            string html = Alt(".html", "<html><head><style>p { color: red }</style></head>" + body, TransformSourceKind.Html, 1);
            Assert.Matches("unicodes=\"A\"[^>]* fill=\"sRGB\\(1,0,0\\)\"", html);
            Assert.Matches("unicodes=\"B\"[^>]* fill=\"sRGB\\(0,0,1\\)\"", html);
            Assert.Equal(html, Alt(".xhtml", "<html xmlns=\"http://www.w3.org/1999/xhtml\"><head><style>p { color: red }</style></head>" + body, TransformSourceKind.Xhtml, 1));
        }
    }
}
