using System.IO;
using Xunit;

namespace Dalronia.Tests
{
    public partial class JobTests
    {
        // WordML runs with equal formatting are merged into the first: the text of every w:t of
        // both runs stays, in order, in that run.
        [Fact]
        public void WordMlRunsWithTwoTextsMergeWithAllTheirText()
        {
            string page = SaveAsPdf(Place("d", "PDF", "<?xml version='1.0'?><w:wordDocument xmlns:w='http://schemas.microsoft.com/office/word/2003/wordml'>"
                + "<w:body><w:p><w:r><w:t>One</w:t><w:t>Two</w:t></w:r><w:r><w:t>Three</w:t><w:t>Four</w:t></w:r></w:p></w:body></w:wordDocument>", "runs.xml"));
            Assert.Contains("(OneTwoThreeFour)Tj", page);
        }

        // An XHTML style sheet rule for a tag with two classes applies to an element that has both.
        [Fact]
        public void XhtmlRuleWithTwoClassesMatchesAnElementWithBoth()
        {
            string page = SaveAsPdf(Place("e", "PDF", "<html xmlns='http://www.w3.org/1999/xhtml'><head><style>p.a.b { color: red }</style></head>"
                + "<body><p class='a b'>Both</p></body></html>", "classes.html"));
            Assert.Contains("1 0 0 rg", page);
        }

        // An XHTML style sheet url() with more ../ steps than the page's folders resolves at the
        // root, and the other rules of the sheet apply.
        [Fact]
        public void XhtmlStyleUrlAboveTheRootKeepsTheSheet()
        {
            string page = SaveAsPdf(Place("e", "PDF", "<html xmlns='http://www.w3.org/1999/xhtml'><head><style>div { background-image: url("
                + new System.Text.StringBuilder().Insert(0, "../", 10) + "a.png) } p { color: red } h1 { color: blue } h2 { color: green }</style></head>"
                + "<body><p>Red</p></body></html>", "up.html"));
            Assert.Contains("1 0 0 rg", page);
        }

        // A DOCX content-type table whose Override is written with an end tag, the Default of the
        // relationship parts right after it, is read whole.
        [Fact]
        public void DocxDefaultRightAfterAnOverrideWithEndTagIsRead()
        {
            MemoryStream zip = new MemoryStream();
            Dalronia.Filters.Zip.ZipOutputStream package = new Dalronia.Filters.Zip.ZipOutputStream(zip);
            Part(package, "[Content_Types].xml", "<Types xmlns='http://schemas.openxmlformats.org/package/2006/content-types'>"
                + "<Override PartName='/word/document.xml' ContentType='application/vnd.openxmlformats-officedocument.wordprocessingml.document.main+xml'></Override>"
                + "<Default Extension='rels' ContentType='application/vnd.openxmlformats-package.relationships+xml'/></Types>");
            Part(package, "_rels/.rels", "<Relationships xmlns='http://schemas.openxmlformats.org/package/2006/relationships'><Relationship Id='rId1'"
                + " Type='http://schemas.openxmlformats.org/officeDocument/2006/relationships/officeDocument' Target='word/document.xml'/></Relationships>");
            Part(package, "word/document.xml", "<w:document xmlns:w='http://schemas.openxmlformats.org/wordprocessingml/2006/main'><w:body>"
                + "<w:p><w:r><w:t>Declared</w:t></w:r></w:p></w:body></w:document>");
            package.Close();

            string page = SaveAsPdf(Place("i", "PDF", zip.ToArray(), "declared.docx"));
            Assert.Contains("(Declared)Tj", page);
        }
    }
}
