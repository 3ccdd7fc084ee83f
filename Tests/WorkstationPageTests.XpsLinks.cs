/*
 * Checks that an XSL-FO internal link to a block on another page, written out as XPS, becomes a
 * FixedPage.NavigateUri on the first page that points at the fixed document part with the
 * destination id as its fragment. The published document is saved into memory, then reopened as a
 * zip package so the page markup can be read as text.
 */
using System.IO;
using Dalronia.Publisher;
using Dalronia.Publisher.Xps.Signing;
using Xunit;
using ZipArchive = Zip.Archive.ZipArchive;

namespace Dalronia.Tests
{
    public partial class WorkstationPageTests
    {
        [Fact]
        public void XpsInternalLinkNamesTheFixedDocumentPart()
        {
            MemoryStream xps = new MemoryStream();
            using (PublishDocument document = Publish(".fo", Fo("<fo:block font-family=\"DejaVu Sans\">See <fo:basic-link internal-destination=\"two\">page two</fo:basic-link></fo:block>"
                + "<fo:block id=\"two\" break-before=\"page\" font-family=\"DejaVu Sans\">Target</fo:block>"), TransformSourceKind.XslFo, true))
                new XpsWriter(document.Document).Save(xps, new Log(), 1);
            // ToArray copies the written bytes, so the package reads from a fresh stream that
            // starts at position zero.
            ZipArchive package = new ZipArchive(new MemoryStream(xps.ToArray()));
            string page = new StreamReader(package.GetInputStream(package.GetEntry("Documents/1/Pages/1.fpage"))).ReadToEnd();
            // The link goes to the destination's name in the fixed document the package holds.
            Assert.NotNull(package.GetEntry("Documents/1/FixedDoc.fdoc"));
            // The page sits in Documents/1/Pages, so "../" climbs one folder to Documents/1, where
            // FixedDoc.fdoc lives; "#two" is the id of the target block.
            Assert.Contains("FixedPage.NavigateUri=\"../FixedDoc.fdoc#two\"", page);
        }
    }
}
