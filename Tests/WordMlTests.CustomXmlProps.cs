/*
 * Builds a DOCX whose main part relates to a custom XML item, with that item's properties part at
 * the package root. The test checks that the document still lays out to one page with its text.
 * Part, Rels, Override and RenderFile come from the other part of WordMlTests.
 */
using System.IO;
using Dalronia.Filters.Zip;
using Dalronia.Publisher;
using Xunit;

namespace Dalronia.Tests
{
    public partial class WordMlTests
    {
        [Fact]
        public void DocxWithCustomXmlPropertiesAtThePackageRootIsLaidOut()
        {
            // A random name keeps runs from reusing each other's file.
            string path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".docx");
            using (FileStream file = File.Create(path))
            {
                ZipOutputStream zip = new ZipOutputStream(file);
                Part(zip, "[Content_Types].xml", "<Types xmlns=\"http://schemas.openxmlformats.org/package/2006/content-types\"><Default Extension=\"rels\" "
                    + "ContentType=\"application/vnd.openxmlformats-package.relationships+xml\"/><Default Extension=\"xml\" ContentType=\"application/xml\"/>"
                    + Override("document", "document.main") + "<Override PartName=\"/itemProps1.xml\" ContentType=\"application/vnd.openxmlformats-officedocument.customXmlProperties+xml\"/></Types>");
                Part(zip, "_rels/.rels", Rels("officeDocument", "word/document.xml"));
                // ../customXml/item1.xml is resolved against the word folder, giving
                // customXml/item1.xml.
                Part(zip, "word/_rels/document.xml.rels", Rels("customXml", "../customXml/item1.xml"));
                Part(zip, "customXml/item1.xml", "<data><name>Ann</name></data>");
                // The item's properties part sits at the package root, so its target holds no second slash.
                Part(zip, "customXml/_rels/item1.xml.rels", Rels("customXmlProps", "/itemProps1.xml"));
                Part(zip, "itemProps1.xml", "<ds:datastoreItem ds:itemID=\"{1}\" xmlns:ds=\"http://schemas.openxmlformats.org/officeDocument/2006/customXml\"/>");
                // The run uses DejaVu Sans, the font RenderFile copies into its font folder.
                Part(zip, "word/document.xml", "<w:document " + W + "><w:body><w:p><w:r><w:rPr><w:rFonts w:ascii=\"DejaVu Sans\"/></w:rPr><w:t>Hello</w:t></w:r></w:p>"
                    + "<w:sectPr><w:pgSz w:w=\"12240\" w:h=\"15840\"/><w:pgMar w:top=\"1440\" w:right=\"1440\" w:bottom=\"1440\" w:left=\"1440\"/></w:sectPr></w:body></w:document>");
                // Finish completes the archive while the file is still open; the using block then
                // closes the file.
                zip.Finish();
            }
            // One page is expected, and its ALT output must carry the laid-out word.
            Assert.Contains("unicodes=\"Hello\"", RenderFile(path, TransformSourceKind.Word2007DocX, 1));
        }
    }
}
