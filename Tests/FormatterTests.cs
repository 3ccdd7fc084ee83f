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
    using PdfDocumentWriter = Dalronia.Drawing.Document.PDF.PdfDocumentWriter;
    using Document = Dalronia.Pdf.Document;
    // The XSL-FO formatter: an FO document placed into the PDF writer (as APEngine.Append does,
    // with the FO format registered the way the licence module registers it) is laid out into
    // pages, and the areas are painted where the page masters and the flow put them.
    public class FormatterTests
    {
        // The settings root the PDF writer and the formatter read: the page, font, image, fo and
        // pdf-output sections, shared as the program's options share them.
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
                pages[i] = new StreamReader(read.Writer[i].Contents.GetStream(0).GetDecodedStream(), Encoding.ASCII).ReadToEnd();
            return pages;
        }

        // Blocks stack down the region body (20pt margins, space-after between them; a border
        // comes after the space); the block that no longer fits on the first page starts the
        // second page at the top of its body.
        [Fact]
        public void BlocksStackDownThePageAndBreakToTheNext()
        {
            string[] pages = FormatToPdfPages(
                "<fo:block-container background-color='#FF0000' height='50pt' width='100pt' space-after='10pt'><fo:block/></fo:block-container>" +
                "<fo:block-container background-color='#0000FF' height='30pt' border='2pt solid black'><fo:block/></fo:block-container>" +
                "<fo:block-container background-color='#00FF00' height='200pt'><fo:block/></fo:block-container>");

            Assert.Equal(2, pages.Length);
            Assert.Contains("1 0 0 rg\n20 -70 100 50 re\nf", pages[0]);
            Assert.Contains("0 0 1 rg\n20 -112 156 30 re\nf\n2 w\n19 -113 158 32 re", pages[0]);
            Assert.DoesNotContain("0 1 0 rg", pages[0]);
            Assert.Contains("0 1 0 rg\n20 -220 160 200 re\nf", pages[1]);
        }

        // Table cells take their column widths from fo:table-column, a spanned cell covers both
        // columns, and the flow goes on below the table.
        [Fact]
        public void TableCellsFollowTheirColumnsAndSpans()
        {
            string[] pages = FormatToPdfPages(
                "<fo:table width='160pt'><fo:table-column column-width='60pt'/><fo:table-column column-width='100pt'/><fo:table-body>" +
                "<fo:table-row height='20pt'><fo:table-cell background-color='#FF0000'><fo:block/></fo:table-cell>" +
                "<fo:table-cell background-color='#00FF00'><fo:block/></fo:table-cell></fo:table-row>" +
                "<fo:table-row height='30pt'><fo:table-cell background-color='#0000FF' number-columns-spanned='2'><fo:block/></fo:table-cell></fo:table-row>" +
                "</fo:table-body></fo:table>" +
                "<fo:block-container background-color='#FFFF00' height='10pt'><fo:block/></fo:block-container>");

            Assert.Single(pages);
            Assert.Contains("1 0 0 rg\n20 -40 60 20 re\nf", pages[0]);
            Assert.Contains("0 1 0 rg\n80 -40 100 20 re\nf", pages[0]);
            Assert.Contains("0 0 1 rg\n20 -70 160 30 re\nf", pages[0]);
            Assert.Contains("1 1 0 rg\n20 -80 160 10 re\nf", pages[0]);
        }

        // The line height after the slash of the font shorthand gives the line its height (40pt,
        // not the 12pt of the normal line height), so the block under it starts 60pt down.
        [Fact]
        public void FontShorthandLineHeightSetsTheLineHeight()
        {
            string[] pages = FormatToPdfPages(
                "<fo:block font='12pt/40pt serif'>Hello</fo:block>" +
                "<fo:block-container background-color='#FF0000' height='10pt'><fo:block/></fo:block-container>");

            Assert.Contains("20 -70 160 10 re", pages[0]);
        }

        // A stray comma in the font shorthand, after the weight or before the family, is stepped
        // over, so the block is laid out instead of the parse looping on the comma.
        [Fact]
        public void FontShorthandWithStrayCommasIsLaidOut()
        {
            System.Threading.Tasks.Task<string[]> run = System.Threading.Tasks.Task.Run(() => FormatToPdfPages("<fo:block font='bold, 12pt , serif'>Hello</fo:block>"));

            Assert.True(run.Wait(60000));
            Assert.Contains("(Hello)Tj", run.Result[0]);
        }

        // Hebrew text around an inline-container in a vertical writing mode asks for a direction
        // that cannot combine with the vertical block progression; the text, the inline around
        // the container and the container keep the inherited writing mode and are laid out.
        [Fact]
        public void RightToLeftTextInVerticalWritingModeIsLaidOut()
        {
            string[] pages = FormatToPdfPages("<fo:block-container writing-mode='tb-rl' height='100pt'><fo:block>&#x5d0;" +
                "<fo:inline-container><fo:block>Cd</fo:block></fo:inline-container>&#x5d1;</fo:block></fo:block-container>");

            Assert.Contains("(C)Tj", pages[0]);
        }

        // An empty fo:wrapper inside an fo:inline, followed by more text, stays in the line like
        // one directly in the block, instead of splitting the inline into lines around it.
        [Fact]
        public void EmptyWrapperInsideAnInlineStaysInTheLine()
        {
            string[] pages = FormatToPdfPages("<fo:block>Ab<fo:inline>Cd<fo:wrapper/>Ef</fo:inline></fo:block>");

            Assert.Contains("(Cd)Tj\n11.67 0 Td\n(Ef)Tj", pages[0]);
        }
    }
}
