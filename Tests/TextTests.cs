using System.IO;
using System.Text;
using Dalronia.Core;
using Dalronia.Drawing.Document.Faces;
using Dalronia.Drawing.Document.PDF;
using Dalronia.Pdf;
using Dalronia.Drawing.Fonts;
using Dalronia.Drawing.Images;
using Dalronia.Xml.FO.Formatting;
using Xunit;

namespace Dalronia.Tests
{
    // Text in an FO document: the characters go through the character table (the embedded
    // Unicode.dat), the shaper and the line breaker, and their glyphs are shown on the PDF page.
    public class TextTests
    {
        private class Settings : ConfigNode
        {
            private readonly Dalronia.Drawing.Document.PageSetup page = new Dalronia.Drawing.Document.PageSetup();
            private readonly FontConfig fonts = new FontConfig();
            private readonly ImageSettings image = new ImageSettings();
            private readonly FoOptions fo;
            private readonly PdfExportOptions pdf;

            public Settings()
            {
                fo = new FoOptions(page, fonts);
                pdf = new PdfExportOptions(image);
            }

            public override ConfigNode GetChild(string name)
            {
                switch (name)
                {
                    case "page": return page;
                    case "font": return fonts;
                    case "image": return image;
                    case "fo": return fo;
                    case "pdf-output": return pdf;
                }
                return null;
            }

            protected override void Load(ConfigElement element) { }

            protected override void Save(ConfigElement element) { }
        }

        private static string[] FormatToPdfPages(string flow)
        {
            ImageImporterRegistry.Instance.Register(new FoDocumentType());
            PdfDocumentWriter writer = new PdfDocumentWriter(new ProgressTracker(), new Settings(), new Dalronia.Drawing.Document.DocumentMerger());
            string fo =
                "<fo:root xmlns:fo='http://www.w3.org/1999/XSL/Format'><fo:layout-master-set>" +
                "<fo:simple-page-master master-name='A' page-width='200pt' page-height='300pt'>" +
                "<fo:region-body margin='20pt'/></fo:simple-page-master></fo:layout-master-set>" +
                "<fo:page-sequence master-reference='A'><fo:flow flow-name='xsl-region-body'>" + flow +
                "</fo:flow></fo:page-sequence></fo:root>";
            writer.Place(new Dalronia.Core.Source.StreamSource(new MemoryStream(Encoding.UTF8.GetBytes(fo)), true, null, "test.fo"),
                new PageWriter(writer, new Dalronia.Core.Rectangle2(0, 0, 600, 800)));
            MemoryStream file = new MemoryStream();
            writer.Save(file, "", null, false);

            Document read = PdfFactory.Load(new MemoryStream(file.ToArray()));
            string[] pages = new string[read.Writer.Count];
            for (int i = 0; i < pages.Length; i++)
                pages[i] = new StreamReader(read.Writer[i].Contents.GetStream(0).GetDecodedStream(), Encoding.GetEncoding(28591)).ReadToEnd();
            return pages;
        }

        // A line of text in a standard font: its characters are shown on the page.
        [Fact]
        public void ALineOfTextIsShownOnThePage()
        {
            string[] pages = FormatToPdfPages("<fo:block font-family='Helvetica' font-size='12pt'>Hello world</fo:block>");

            Assert.Single(pages);
            Assert.Contains("/HF0 12 Tf\n(Hello world)Tj", pages[0]);
        }
    }
}
