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
        public void BasicLinksBecomeLinkAnnotationsOverTheirText()
        {
            MemoryStream pdf = new MemoryStream();
            using (PublishDocument document = Publish(".fo", Fo("<fo:block font-family=\"DejaVu Sans\"><fo:block>Times <fo:basic-link external-destination=\"url(http://example.com)\" color=\"blue\">link here</fo:basic-link></fo:block>"
                + "<fo:block>See <fo:basic-link internal-destination=\"two\">page two</fo:basic-link> or <fo:basic-link external-destination=\"url('http://example.org/a')\">this</fo:basic-link></fo:block>"
                + "<fo:block id=\"two\" break-before=\"page\">Target</fo:block></fo:block>"), TransformSourceKind.XslFo, true))
                new Dalronia.Pdf.PdfDocumentWriter(document.Document).Save(pdf, new Log(), 1);
            string text = Encoding.ASCII.GetString(pdf.ToArray()).Replace('\r', ' ');
            // Each link covers its text on its line (10 pt DejaVu: 9.28 pt above the baseline, 2.36 below; the page's y runs up from -841.89 to 0), its URI taken out of url(...).
            Assert.Contains("/Rect [89.86186 -68.33354 133.48002 -56.69291] /A << /S /URI /URI (http://example.com) >>", text);
            Assert.Matches("/Rect \\[[0-9.]+ -79.97416 [0-9.]+ -68.33354\\] /A << /S /URI /URI \\(http://example.org/a\\) >>", text);
            // The internal link names the destination that stands on page 2.
            Assert.Matches("/Rect \\[78.52397 -79.97416 124.89604 -68.33354\\] /Dest \\(two\\)(?s:.*)/Kids \\[\\d+ 0 R (\\d+) 0 R\\](?s:.*)\\(two\\) \\[\\1 0 R /XYZ", text);
        }
    }
}
