/*
 * Builds DOCX packages part by part in a temp file and lays them out through the engine, checking
 * positions and glyphs in the ALT page XML. One test covers styles, theme, font table, header and
 * footer; the other covers a numbered list. Override and Rels write the content-type and
 * relationship XML, and Part adds one entry per call. RenderFile sets up a font folder and the
 * engine, loads the file, asserts its page count and returns the ALT output.
 */
using System.IO;
using System.Text;
using Dalronia.Core;
using Dalronia.Filters.Zip;
using Dalronia.Fonts.Callbacks;
using Dalronia.Publisher;
using Dalronia.Publisher.Xml.Alt;
using Xunit;

namespace Dalronia.Tests
{
    // DOCX input: WordDocxFormat, registered by PipelineConfigurator (bit 0x0008), lays out a package's main part with the
    // parts it relates to.
    public partial class WordMlTests
    {
        /// <summary>
        /// The WordprocessingML namespace declaration, spliced into each part's root element.
        /// </summary>
        private const string W = "xmlns:w=\"http://schemas.openxmlformats.org/wordprocessingml/2006/main\"";

        [Fact]
        public void DocxIsLaidOutFromItsPackageParts()
        {
            string path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".docx");
            using (FileStream file = File.Create(path))
            {
                ZipOutputStream zip = new ZipOutputStream(file);
                Part(zip, "[Content_Types].xml", "<Types xmlns=\"http://schemas.openxmlformats.org/package/2006/content-types\"><Default Extension=\"rels\" "
                    + "ContentType=\"application/vnd.openxmlformats-package.relationships+xml\"/>" + Override("document", "document.main") + Override("styles", "styles")
                    + Override("header1", "header") + Override("footer1", "footer") + Override("fontTable", "fontTable") + "<Override PartName=\"/word/theme/theme1.xml\" "
                    + "ContentType=\"application/vnd.openxmlformats-officedocument.theme+xml\"/></Types>");
                Part(zip, "_rels/.rels", Rels("officeDocument", "word/document.xml"));
                // Rels numbers by position: styles is rId1, header rId2, fontTable rId3, theme
                // rId4 and footer rId5, which is why the section below references rId2 and rId5.
                Part(zip, "word/_rels/document.xml.rels", Rels("styles", "styles.xml", "header", "header1.xml", "fontTable", "fontTable.xml", "theme", "theme/theme1.xml", "footer", "footer1.xml"));
                // The document defaults' font is the theme's minor font.
                Part(zip, "word/theme/theme1.xml", "<a:theme xmlns:a=\"http://schemas.openxmlformats.org/drawingml/2006/main\"><a:themeElements><a:fontScheme>"
                    + "<a:minorFont><a:latin typeface=\"DejaVu Sans\"/></a:minorFont></a:fontScheme></a:themeElements></a:theme>");
                // w:sz counts half-points, so 24 gives 12 pt; asciiTheme minorHAnsi sends the font
                // to the theme's minor font.
                Part(zip, "word/styles.xml", "<w:styles " + W + "><w:docDefaults><w:rPrDefault><w:rPr><w:rFonts w:asciiTheme=\"minorHAnsi\"/><w:sz w:val=\"24\"/>"
                    + "</w:rPr></w:rPrDefault></w:docDefaults><w:style w:type=\"paragraph\" w:default=\"1\" w:styleId=\"Normal\"/><w:style w:type=\"paragraph\" w:styleId=\"Title\"><w:basedOn w:val=\"Normal\"/><w:pPr><w:jc w:val=\"center\"/></w:pPr></w:style></w:styles>");
                // The font table names the body font's alternate, which stands in for it.
                Part(zip, "word/fontTable.xml", "<w:fonts " + W + "><w:font w:name=\"Body\"><w:altName w:val=\"DejaVu Sans\"/></w:font></w:fonts>");
                Part(zip, "word/footer1.xml", "<w:ftr " + W + "><w:p><w:r><w:t>Foot</w:t></w:r></w:p></w:ftr>");
                Part(zip, "word/header1.xml", "<w:hdr " + W + "><w:p><w:r><w:t>Head</w:t></w:r></w:p></w:hdr>");
                Part(zip, "word/document.xml", "<w:document " + W + " xmlns:r=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships\"><w:body>"
                    + "<w:p><w:pPr><w:pStyle w:val=\"Title\"/></w:pPr><w:r><w:t>Top</w:t></w:r></w:p><w:p><w:r><w:rPr><w:rFonts w:ascii=\"Body\"/></w:rPr><w:t>Hello</w:t></w:r></w:p>"
                    + "<w:sectPr><w:headerReference w:type=\"default\" r:id=\"rId2\"/><w:footerReference w:type=\"default\" r:id=\"rId5\"/><w:pgSz w:w=\"12240\" w:h=\"15840\"/><w:pgMar w:top=\"1440\" w:right=\"1440\" "
                    + "w:bottom=\"1440\" w:left=\"1440\" w:header=\"720\" w:footer=\"720\"/></w:sectPr></w:body></w:document>");
                zip.Finish();
            }
            string page = RenderFile(path, TransformSourceKind.Word2007DocX, 1);
            // 12240 by 15840 twips, at 20 twips a point, give the 612 by 792 pt page.
            Assert.Contains("<page bbox=\"0 0 612 792\"", page);
            // The header and footer parts, through the section's references, stand at w:header and w:footer (720 twips) from
            // the top and from the bottom (the footer's line ends at 36 pt, its baseline a descent above).
            Assert.Contains("<text transform=\"1 0 0 1 72 744.86133\" unicodes=\"Head\"", page);
            Assert.Contains("<text transform=\"1 0 0 1 72 38.83008\" unicodes=\"Foot\"", page);
            // styles.xml: the document defaults' 12 pt in the theme's font, the Title style's centring (72 + (468 - 22.29) / 2).
            Assert.Contains("<text transform=\"1 0 0 1 294.85547 708.86133\" unicodes=\"Top\" glyphs=\"55;82;83\" font=\"{Font1}\" em=\"12\"", page);
            // Hello sits on the next line, 13.97 pt below Top, in the same font, reached through
            // the font table's alternate.
            Assert.Contains("<text transform=\"1 0 0 1 72 694.89258\" unicodes=\"Hello\" glyphs=\"43;72;79:2;82\" font=\"{Font1}\"", page);
        }

        [Fact]
        public void DocxListsNumberTheirParagraphsInTheirFormat()
        {
            string path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".docx");
            using (FileStream file = File.Create(path))
            {
                ZipOutputStream zip = new ZipOutputStream(file);
                Part(zip, "[Content_Types].xml", "<Types xmlns=\"http://schemas.openxmlformats.org/package/2006/content-types\"><Default Extension=\"rels\" "
                    + "ContentType=\"application/vnd.openxmlformats-package.relationships+xml\"/>" + Override("document", "document.main") + Override("numbering", "numbering") + "</Types>");
                Part(zip, "_rels/.rels", Rels("officeDocument", "word/document.xml"));
                Part(zip, "word/_rels/document.xml.rels", Rels("numbering", "numbering.xml"));
                // The left indent of 720 twips is 36 pt and the hanging indent of 360 is 18 pt.
                // With the 72 pt margin, the text starts at 108 and the label hangs back to 90.
                Part(zip, "word/numbering.xml", "<w:numbering " + W + "><w:abstractNum w:abstractNumId=\"5\"><w:lvl w:ilvl=\"0\"><w:start w:val=\"1\"/><w:numFmt w:val=\"upperRoman\"/>"
                    + "<w:lvlText w:val=\"%1.\"/><w:rPr><w:rFonts w:ascii=\"DejaVu Sans\"/></w:rPr><w:pPr><w:ind w:left=\"720\" w:hanging=\"360\"/></w:pPr></w:lvl></w:abstractNum>"
                    + "<w:num w:numId=\"1\"><w:abstractNumId w:val=\"5\"/></w:num></w:numbering>");
                // Both paragraphs use the same list, so the second continues the count and is
                // labelled II.
                string item = "<w:p><w:pPr><w:numPr><w:ilvl w:val=\"0\"/><w:numId w:val=\"1\"/></w:numPr></w:pPr><w:r><w:rPr><w:rFonts w:ascii=\"DejaVu Sans\"/></w:rPr><w:t>";
                Part(zip, "word/document.xml", "<w:document " + W + "><w:body>" + item + "One</w:t></w:r></w:p>" + item + "Two</w:t></w:r></w:p><w:sectPr><w:pgSz w:w=\"12240\" "
                    + "w:h=\"15840\"/><w:pgMar w:top=\"1440\" w:right=\"1440\" w:bottom=\"1440\" w:left=\"1440\"/></w:sectPr></w:body></w:document>");
                zip.Finish();
            }
            string page = RenderFile(path, TransformSourceKind.Word2007DocX, 1);
            // w:num 1 is w:abstractNum 5, whose level 0 counts in upper Roman (w:numFmt's keyword): the labels stand at the
            // hanging indent (90 pt), the text at the left indent (108 pt).
            Assert.Matches("<text transform=\"1 0 0 1 90 [0-9.]+\" unicodes=\"I\\.\"", page);
            Assert.Matches("<text transform=\"1 0 0 1 90 [0-9.]+\" unicodes=\"II\\.\"", page);
            Assert.Matches("<text transform=\"1 0 0 1 108 [0-9.]+\" unicodes=\"Two\"", page);
        }

        /// <summary>
        /// For example, Override("styles", "styles") names /word/styles.xml with the
        /// wordprocessingml.styles+xml content type.
        /// </summary>
        private static string Override(string name, string type)
        {
            return "<Override PartName=\"/word/" + name + ".xml\" ContentType=\"application/vnd.openxmlformats-officedocument.wordprocessingml." + type + "+xml\"/>";
        }

        // Relationships rId1, rId2 ... of the given types and targets.
        private static string Rels(params string[] typesAndTargets)
        {
            string xml = "<Relationships xmlns=\"http://schemas.openxmlformats.org/package/2006/relationships\">";
            for (int i = 0; i < typesAndTargets.Length; i += 2)
                xml += "<Relationship Id=\"rId" + (i / 2 + 1) + "\" Type=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships/"
                    + typesAndTargets[i] + "\" Target=\"" + typesAndTargets[i + 1] + "\"/>";
            return xml + "</Relationships>";
        }

        // Lays out the file through the engine's formats as PipelineConfigurator registers them; returns the ALT page XML.
        private static string RenderFile(string path, TransformSourceKind kind, int pages)
        {
            // Each process id gets its own font folder, so parallel test processes do not share
            // one. DejaVu Sans is copied in from the system font path only if it is not yet
            // present.
            string folder = Path.Combine(Path.GetTempPath(), "wordml-fonts-" + System.Diagnostics.Process.GetCurrentProcess().Id);
            Directory.CreateDirectory(folder);
            if (!File.Exists(Path.Combine(folder, "DejaVuSans.ttf")))
                File.Copy("/usr/share/fonts/truetype/dejavu/DejaVuSans.ttf", Path.Combine(folder, "DejaVuSans.ttf"));
            Security.Load(null);
            APEngine engine = new APEngine(false);
            // The flags pick which formats PipelineConfigurator registers; 0x0008 is the DOCX
            // format.
            PipelineConfigurator.Configure(engine, 0x0002 | 0x0004 | 0x0008 | 0x0010 | 0x1000 | 0x8000);
            // The folder with DejaVu Sans is added so the fonts named in the test documents
            // resolve.
            engine.Processor.Pipeline.AddFolder(FontFolder.Create(folder, engine.Processor.InputOptions, engine.Processor.Pipeline));
            using (PublishDocument document = engine.CreateDocument(new PublisherSection()))
            {
                document.Append(engine.Load(path, kind));
                // The page count is asserted before the ALT output is written, so a wrong layout
                // fails here.
                Assert.Equal(pages, document.PageCount);
                MemoryStream alt = new MemoryStream();
                new AltWriter(document.Document).Save(alt, new Log(), 72);
                return Encoding.UTF8.GetString(alt.ToArray());
            }
        }

        /// <summary>
        /// Each entry is closed before the next one starts, so every part is complete in the
        /// archive.
        /// </summary>
        private static void Part(ZipOutputStream zip, string name, string xml)
        {
            zip.PutNextEntry(new ZipEntry(name));
            byte[] bytes = Encoding.UTF8.GetBytes(xml);
            zip.Write(bytes, 0, bytes.Length);
            zip.CloseEntry();
        }
    }
}
