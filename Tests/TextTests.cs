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

        // A number with more fraction digits than an int power of ten holds is read in full.
        [Fact]
        public void NumberWithFortyFractionDigitsIsReadInFull()
        {
            int position = 0;
            double value;
            Assert.True(TextSlice.Create("0.1234567890123456789012345678901234567890").TryReadDouble(ref position, out value));
            Assert.Equal(0.123456789012345678, value, 15);
        }

        // A line of text in a standard font: its characters are shown on the page.
        [Fact]
        public void ALineOfTextIsShownOnThePage()
        {
            string[] pages = FormatToPdfPages("<fo:block font-family='Helvetica' font-size='12pt'>Hello world</fo:block>");

            Assert.Single(pages);
            Assert.Contains("/HF0 12 Tf\n(Hello world)Tj", pages[0]);
        }

        // A line feed is a mandatory-break character: under the default linefeed-treatment it
        // becomes a space. Explicit embedding marks (LRE, PDF) are bidi controls and draw nothing.
        [Fact]
        public void LineFeedsAndBidiControlsAreNotDrawn()
        {
            string[] pages = FormatToPdfPages(
                "<fo:block font-family='Helvetica' font-size='12pt'>one\ntwo</fo:block>" +
                "<fo:block font-family='Helvetica' font-size='12pt'>x\u202Ay\u202Cz</fo:block>");

            Assert.Single(pages);
            Assert.Contains("(one two)Tj", pages[0]);
            Assert.Contains("(xyz)Tj", pages[0]);
        }

        // A paragraph wider than the region (160pt) breaks after its spaces into lines that all
        // start at the left margin, one under the other; a kept line feed forces a break.
        [Fact]
        public void ALongParagraphWrapsInsideTheMargins()
        {
            string[] pages = FormatToPdfPages("<fo:block font-family='Helvetica' font-size='12pt'>" +
                "The quick brown fox jumps over the lazy dog and runs far away</fo:block>" +
                "<fo:block font-family='Helvetica' font-size='12pt' linefeed-treatment='preserve'>one\ntwo</fo:block>");

            Assert.Single(pages);
            Assert.Matches(@"BT\n20 -[\d.]+ Td\n/HF0 12 Tf\n\(The quick brown fox jumps \)Tj\n0 -[\d.]+ Td\n" +
                @"\(over the lazy dog and runs far \)Tj\n0 -[\d.]+ Td\n\(away\)Tj\n0 -[\d.]+ Td\n\(one\)Tj\n0 -[\d.]+ Td\n\(two\)Tj", pages[0]);
        }

        // A right-to-left override (a mark, or an fo:bidi-override inline) shows its characters
        // in reverse order, and the opening parenthesis in it is drawn as its mirror image. Text in
        // inlines (nested too) is placed after the text before it.
        [Fact]
        public void RightToLeftOverrideReversesAndMirrors()
        {
            string[] pages = FormatToPdfPages("<fo:block font-family='Helvetica' font-size='12pt'>x\u202Ey(z\u202Cw</fo:block>" +
                "<fo:block font-family='Helvetica' font-size='12pt'>a<fo:bidi-override unicode-bidi='bidi-override' direction='rtl'>bc</fo:bidi-override>d" +
                "<fo:inline>e<fo:inline>f</fo:inline></fo:inline></fo:block>");

            Assert.Single(pages);
            Assert.Contains("(x)Tj\n15.996 0 Td\n(y)Tj\n-3.996 0 Td\n(\\))Tj\n-6 0 Td\n(z)Tj\n15.996 0 Td\n(w)Tj", pages[0]);
            Assert.DoesNotContain("(\\()Tj", pages[0]);
            Assert.Contains("(a)Tj\n12.671 0 Td\n(b)Tj\n-5.999 0 Td\n(c)Tj\n12.672 0 Td\n(d)Tj\n6.672 0 Td\n(e)Tj\n6.671 0 Td\n(f)Tj", pages[0]);
        }

        // A text buffer keeps its per-character values (font size, kerning, ...) as run lists; an
        // element whose GrowFlags carry a list's bit starts that list's next entry. The writers'
        // cursor steps only the lists its mask names, forward and back.
        [Fact]
        public void BufferCursorFollowsTheRunListsItsMaskNames()
        {
            var elements = new Dalronia.Collections.GrowableList<Dalronia.Text.TextBuffer.TextElement>();
            elements.Add(new Dalronia.Text.TextBuffer.TextElement('a'));
            elements.Add(new Dalronia.Text.TextBuffer.TextElement('b'));
            elements.Add(new Dalronia.Text.TextBuffer.TextElement('c', null, Dalronia.Text.TextFlags.None, 2 | 4));
            System.Func<double[], Dalronia.Collections.GrowableList<double>> list = values =>
            {
                var result = new Dalronia.Collections.GrowableList<double>();
                foreach (double value in values) result.Add(value);
                return result;
            };
            var markers = new Dalronia.Collections.GrowableList<int>();
            markers.Add(0);
            var styles = new Dalronia.Collections.GrowableList<Dalronia.Formatting.Layout.Direction>();
            styles.Add(Dalronia.Formatting.Layout.Direction.Default);
            var buffer = new Dalronia.Text.TextBuffer(elements, list(new[] { 10d, 12d }), list(new[] { 0d }), list(new[] { 0d, 0.5 }),
                list(new[] { 0d }), list(new[] { 0d }), markers, styles, list(new[] { 1d }));
            Dalronia.Text.TextCursor start = buffer.CreateStartCursor(), end = buffer.CreateEndCursor();

            var all = new Dalronia.Text.FilteredCursor(start);
            var sizesOnly = new Dalronia.Text.FilteredCursor(start);
            for (int i = 0; i < 3; i++)
            {
                Assert.True(all.MoveNext(end, 65535));
                Assert.True(sizesOnly.MoveNext(end, 2));
            }
            Assert.Equal(12d, all.FontSize);
            Assert.Equal(0.5, all.Kerning);
            Assert.Equal(12d, sizesOnly.FontSize);
            Assert.Equal(0d, sizesOnly.Kerning);
            Assert.False(all.MoveNext(end, 65535));
            Assert.Equal("abc", buffer.ToString());

            Assert.True(all.MovePrevious(start, 65535));
            Assert.Equal('b', all.Unicode);
            Assert.Equal(10d, all.FontSize);
            Assert.Equal(0d, all.Kerning);
        }
    }
}
