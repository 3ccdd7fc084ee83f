using System;
using System.IO;
using System.Text;
using Dalronia.Core;
using Dalronia.Drawing;
using Dalronia.Drawing.Document;
using Dalronia.Drawing.Document.Faces;
using Dalronia.Drawing.Document.PDF;
using Dalronia.Drawing.Document.PostScript;
using Dalronia.Drawing.Document.Rendering;
using Dalronia.Drawing.Document.XPS;
using Dalronia.Drawing.Fonts;
using Dalronia.Pdf;
using Xunit;
using Rectangle2 = Dalronia.Core.Rectangle2;

namespace Dalronia.Tests
{
    using PdfDocumentWriter = Dalronia.Drawing.Document.PDF.PdfDocumentWriter;
    // The jobs of the engine as APEngine.Append and APDestination.Save run them: the format
    // registered the way the licence module registers it (ActionDispatcher), the source placed
    // into the writer for the output with a PageWriter and no configuration, and saved.
    public partial class JobTests
    {
        // The settings root the writers and formats read (Xml2PdfOptions' sections).
        private class Settings : ConfigNode
        {
            private readonly PageSetup page = new PageSetup();
            private readonly FontConfig fonts = new FontConfig();
            private readonly Dalronia.Drawing.Images.ImageSettings image = new Dalronia.Drawing.Images.ImageSettings();
            private readonly Dalronia.SVG.SvgOptions svg;
            private readonly Dalronia.Xml.FO.Formatting.FoOptions fo;
            private readonly PdfExportOptions pdf;
            private readonly Dalronia.Drawing.Document.AltXml.AltOutputSettings alt = new Dalronia.Drawing.Document.AltXml.AltOutputSettings();
            private readonly Dalronia.WordML.WordOptions word;
            private readonly Dalronia.HtmlToFo.XhtmlConfig xhtml;
            private readonly Dalronia.MathML.MathMLFontSettings mathMl = new Dalronia.MathML.MathMLFontSettings();

            public Settings()
            {
                svg = new Dalronia.SVG.SvgOptions(fonts);
                xhtml = new Dalronia.HtmlToFo.XhtmlConfig(page);
                word = new Dalronia.WordML.WordOptions(this);
                fo = new Dalronia.Xml.FO.Formatting.FoOptions(page, fonts);
                pdf = new PdfExportOptions(image);
            }

            public override ConfigNode GetChild(string name)
            {
                switch (name)
                {
                    case "page": return page;
                    case "font": return fonts;
                    case "image": return image;
                    case "svg": return svg;
                    case "fo": return fo;
                    case "pdf-output": return pdf;
                    case "alt-output": return alt;
                    case "word": return word;
                    case "xhtml": return xhtml;
                    case "mathml": return mathMl;
                }
                return null;
            }

            protected override void Load(ConfigElement element) { }

            protected override void Save(ConfigElement element) { }
        }

        private static DocumentContext Writer(string format)
        {
            Settings config = new Settings();
            switch (format)
            {
                case "PDF": return new PdfDocumentWriter(new ProgressTracker(), config, new DocumentMerger());
                case "XPS": return new XpsDocumentWriter(new FontProvider(null, new ProgressTracker(), config), new DocumentMerger());
                case "PS": return new PostScriptDocument(new ProgressTracker(), config, new DocumentMerger());
                case "TIFF": return new TiffDocument(new FontProvider(null, new ProgressTracker(), config), new DocumentMerger(), "TIFF - Tag Image File Format");
            }
            throw new ArgumentException(format);
        }

        // APEngine.Append: the source (a file, as the command lines give it) placed into the
        // destination's writer through a PageWriter, with no configuration.
        private static DocumentContext Place(string action, string format, string input, string name)
        {
            return Place(action, format, Encoding.UTF8.GetBytes(input), name);
        }

        private static DocumentContext Place(string action, string format, byte[] input, string name)
        {
            ActionDispatcher.Invoke(action);
            DocumentContext document = Writer(format);
            string path = Path.Combine(Path.GetTempPath(), "p6j-" + Guid.NewGuid().ToString("N") + "-" + name);
            File.WriteAllBytes(path, input);
            try
            {
                document.Place(Dalronia.Core.Source.Create(path), new PageWriter(document, new Rectangle2(0, 0, 600, 800)));
            }
            finally
            {
                File.Delete(path);
            }
            return document;
        }

        // APDestination.Save for PDF, read back: the first page's content and the first form
        // XObject it draws (null when it draws none).
        private static string SaveAsPdf(DocumentContext document, out string form)
        {
            MemoryStream file = new MemoryStream();
            document.Save(file, "", null, false);
            Dalronia.Pdf.Document read = PdfFactory.Load(new MemoryStream(file.ToArray()));
            Assert.Equal(1, read.Writer.Count);
            PdfDictionary forms = (PdfDictionary)read.Writer[0].Resources.Dictionary["XObject", true];
            form = forms == null ? null : Text(((PdfStream)((PdfObject)forms["form0", true]).Direct).GetDecodedStream());
            return Text(read.Writer[0].Contents.GetStream(0).GetDecodedStream());
        }

        private static string SaveAsPdf(DocumentContext document)
        {
            string form;
            return SaveAsPdf(document, out form);
        }

        private static string Text(Stream stream)
        {
            return new StreamReader(stream, Encoding.ASCII).ReadToEnd();
        }

        private const string Svg = "<svg xmlns='http://www.w3.org/2000/svg' width='100' height='100'>"
            + "<rect x='10' y='10' width='80' height='30' fill='#ff0000'/></svg>";

        // An SVG file is its own document: SvgFormat loads it onto one page of the PDF output.
        [Fact]
        public void SvgFileBecomesAPdfPage()
        {
            string form, page = SaveAsPdf(Place("c", "PDF", Svg, "drawing.svg"), out form);
            // The drawing is a form XObject that the page draws.
            Assert.Contains("/form0 Do", page);
            Assert.Contains("1 0 0 rg", form);
        }

        // An XHTML file goes through XhtmlDocumentHandler: converted to FO (indented, so the
        // page master holds whitespace between its regions) and laid out into the PDF output.
        [Fact]
        public void XhtmlFileIsLaidOutIntoPdfPages()
        {
            string page = SaveAsPdf(Place("e", "PDF", "<html xmlns='http://www.w3.org/1999/xhtml'><body>"
                + "<div style='background-color: red; height: 20pt'></div></body></html>", "page.html"));
            Assert.Contains("1 0 0 rg", page);
        }

        // A Word 2003 XML file goes through Word2003XmlHandler: the WordML converter writes FO
        // (a run's text in an fo:inline, a table with collapsed borders) that is laid out into
        // the PDF output.
        [Fact]
        public void WordMlFileIsLaidOutIntoPdfPages()
        {
            string page = SaveAsPdf(Place("d", "PDF", "<?xml version='1.0'?><w:wordDocument xmlns:w='http://schemas.microsoft.com/office/word/2003/wordml'"
                + " xmlns:v='urn:schemas-microsoft-com:vml'><w:body><w:p><w:r><w:rPr><w:color w:val='FF0000'/></w:rPr><w:t>Hello</w:t></w:r></w:p>"
                + "<w:tbl><w:tblGrid><w:gridCol w:w='2000'/><w:gridCol w:w='2000'/></w:tblGrid><w:tr><w:tc><w:p><w:r><w:t>left</w:t></w:r></w:p></w:tc>"
                + "<w:tc><w:p><w:r><w:t>right</w:t></w:r></w:p></w:tc></w:tr></w:tbl></w:body></w:wordDocument>", "letter.xml"));
            Assert.Contains("1 0 0 rg\nBT\n", page);
            Assert.Contains("(Hello)Tj", page);
            Assert.Contains("(left)Tj", page);
            Assert.Contains("(right)Tj", page);
        }

        // A DOCX package goes through Word2007DocXFormat: the package is flattened and converted
        // like WordML.
        [Fact]
        public void DocxFileIsLaidOutIntoPdfPages()
        {
            MemoryStream zip = new MemoryStream();
            Dalronia.Filters.Zip.ZipOutputStream package = new Dalronia.Filters.Zip.ZipOutputStream(zip);
            Part(package, "[Content_Types].xml", "<Types xmlns='http://schemas.openxmlformats.org/package/2006/content-types'>"
                + "<Default Extension='rels' ContentType='application/vnd.openxmlformats-package.relationships+xml'/>"
                + "<Override PartName='/word/document.xml' ContentType='application/vnd.openxmlformats-officedocument.wordprocessingml.document.main+xml'/></Types>");
            Part(package, "_rels/.rels", "<Relationships xmlns='http://schemas.openxmlformats.org/package/2006/relationships'><Relationship Id='rId1'"
                + " Type='http://schemas.openxmlformats.org/officeDocument/2006/relationships/officeDocument' Target='word/document.xml'/></Relationships>");
            Part(package, "word/document.xml", "<w:document xmlns:w='http://schemas.openxmlformats.org/wordprocessingml/2006/main'><w:body>"
                + "<w:p><w:r><w:rPr><w:color w:val='FF0000'/></w:rPr><w:t>Hello</w:t></w:r></w:p></w:body></w:document>");
            package.Close();

            string page = SaveAsPdf(Place("i", "PDF", zip.ToArray(), "letter.docx"));
            Assert.Contains("1 0 0 rg\nBT\n", page);
            Assert.Contains("(Hello)Tj", page);
        }

        // A Word 2007 XML file (the package flattened into one XML document) goes through
        // Word2007XmlFormat.
        [Fact]
        public void Word2007XmlFileIsLaidOutIntoPdfPages()
        {
            string page = SaveAsPdf(Place("k", "PDF", "<pkg:package xmlns:pkg='http://schemas.microsoft.com/office/2006/xmlPackage'>"
                + "<pkg:part pkg:name='/_rels/.rels' pkg:contentType='application/vnd.openxmlformats-package.relationships+xml'><pkg:xmlData><Relationships xmlns='http://schemas.openxmlformats.org/package/2006/relationships'>"
                + "<Relationship Id='rId1' Type='http://schemas.openxmlformats.org/officeDocument/2006/relationships/officeDocument' Target='word/document.xml'/>"
                + "</Relationships></pkg:xmlData></pkg:part><pkg:part pkg:name='/word/document.xml'"
                + " pkg:contentType='application/vnd.openxmlformats-officedocument.wordprocessingml.document.main+xml'><pkg:xmlData>"
                + "<w:document xmlns:w='http://schemas.openxmlformats.org/wordprocessingml/2006/main'><w:body><w:p><w:r><w:t>Flat</w:t></w:r></w:p>"
                + "</w:body></w:document></pkg:xmlData></pkg:part></pkg:package>", "flat.xml"));
            Assert.Contains("(Flat)Tj", page);
        }

        private static void Part(Dalronia.Filters.Zip.ZipOutputStream package, string name, string xml)
        {
            package.PutNextEntry(new Dalronia.Filters.Zip.ZipEntry(name));
            byte[] bytes = Encoding.UTF8.GetBytes(xml);
            package.Write(bytes, 0, bytes.Length);
            package.CloseEntry();
        }

        // MathML is no document of its own (MathMlFormat does not stream); it is a graphic:
        // an instream-foreign-object of an FO document drawn by MathMlFormat into the PDF output.
        [Fact]
        public void MathMlGraphicIsDrawnIntoAnFoPage()
        {
            ActionDispatcher.Invoke("b");
            DocumentContext document = Place("f", "PDF", "<fo:root xmlns:fo='http://www.w3.org/1999/XSL/Format'><fo:layout-master-set>"
                + "<fo:simple-page-master master-name='A' page-width='200pt' page-height='300pt'><fo:region-body/></fo:simple-page-master>"
                + "</fo:layout-master-set><fo:page-sequence master-reference='A'><fo:flow flow-name='xsl-region-body'><fo:block>"
                + "<fo:instream-foreign-object><math xmlns='http://www.w3.org/1998/Math/MathML'><mfrac><mi>a</mi><mn>2</mn></mfrac></math>"
                + "</fo:instream-foreign-object></fo:block></fo:flow></fo:page-sequence></fo:root>", "formula.fo");
            string formula;
            SaveAsPdf(document, out formula);

            Assert.Contains("(a)Tj", formula);
            Assert.Contains("(2)Tj", formula);
            // The fraction bar is stroked in the token colour; the transparent background is
            // not filled.
            Assert.Matches(@"0 0 0 RG\n(.*\n)*[-\d.]+ [-\d.]+ m\n[-\d.]+ [-\d.]+ l\nS\n", formula);
            Assert.DoesNotContain("re\nf\n", formula);
        }

        // The XPS, PostScript and TIFF writers take the placed pages, and their Save stops at the
        // licence check (the evaluation mark), which refuses without the licence module.
        [Theory]
        [InlineData("XPS")]
        [InlineData("PS")]
        [InlineData("TIFF")]
        public void OtherOutputsTakeThePagesAndSaveStopsAtTheLicenceCheck(string format)
        {
            DocumentContext document = Place("c", format, Svg, "drawing.svg");
            Assert.Equal(1, document.Pages.Count);
            Security.Load(null);
            Exception error = Assert.Throws<Exception>(() => document.Save(new MemoryStream(), "", null, false));
            Assert.Equal("Invalid or expired licence.", error.Message);
        }
    }
}

