/*
 * Builds small DOCX packages in memory that differ only in their package relationships, and checks
 * that the main document part still reaches the PDF output. DocxPage assembles the content types,
 * the root relationships, an extended-properties part and a one-paragraph document, then turns the
 * archive bytes into PDF text. Each test passes its own relationship markup and looks for the
 * laid-out word.
 */
using System.IO;
using Xunit;

namespace Dalronia.Tests
{
    public partial class JobTests
    {
        /// <summary>
        /// The caller's markup becomes the whole body of _rels/.rels, so the relationship it names
        /// is the only route from the package to word/document.xml.
        /// </summary>
        private static string DocxPage(string packageRelationships)
        {
            MemoryStream zip = new MemoryStream();
            Dalronia.Filters.Zip.ZipOutputStream package = new Dalronia.Filters.Zip.ZipOutputStream(zip);
            Part(package, "[Content_Types].xml", "<Types xmlns='http://schemas.openxmlformats.org/package/2006/content-types'>"
                + "<Default Extension='rels' ContentType='application/vnd.openxmlformats-package.relationships+xml'/>"
                + "<Override PartName='/word/document.xml' ContentType='application/vnd.openxmlformats-officedocument.wordprocessingml.document.main+xml'/></Types>");
            Part(package, "_rels/.rels", "<Relationships xmlns='http://schemas.openxmlformats.org/package/2006/relationships'>" + packageRelationships + "</Relationships>");
            Part(package, "docProps/app.xml", "<Properties xmlns='http://schemas.openxmlformats.org/officeDocument/2006/extended-properties'/>");
            Part(package, "word/document.xml", "<w:document xmlns:w='http://schemas.openxmlformats.org/wordprocessingml/2006/main'><w:body>"
                + "<w:p><w:r><w:t>Hello</w:t></w:r></w:p></w:body></w:document>");
            package.Close();
            // The archive is closed before its bytes are taken so they form a complete ZIP;
            // MemoryStream.ToArray still works on a closed stream.
            return SaveAsPdf(Place("i", "PDF", zip.ToArray(), "letter.docx"));
        }

        // A package relationship's target may already be absolute, as many writers save it.
        [Fact]
        public void DocxWithAnAbsoluteMainPartTargetIsLaidOut()
        {
            // (Hello)Tj is the PDF operator that shows the string Hello, so it appears only if the
            // paragraph in word/document.xml was laid out.
            Assert.Contains("(Hello)Tj", DocxPage("<Relationship Id='rId1' Type='http://schemas.openxmlformats.org/officeDocument/2006/relationships/officeDocument'"
                + " Target='/word/document.xml'/>"));
        }

        // A relationship written with an end tag does not hide the one right after it.
        [Fact]
        public void DocxRelationshipAfterAnEndTagIsRead()
        {
            // The first relationship, to docProps/app.xml, is closed with an explicit end tag; the
            // main part's relationship comes after it and must still be found.
            Assert.Contains("(Hello)Tj", DocxPage("<Relationship Id='rId2' Type='http://schemas.openxmlformats.org/officeDocument/2006/relationships/extended-properties'"
                + " Target='docProps/app.xml'></Relationship><Relationship Id='rId1' Type='http://schemas.openxmlformats.org/officeDocument/2006/relationships/officeDocument'"
                + " Target='word/document.xml'/>"));
        }
    }
}
