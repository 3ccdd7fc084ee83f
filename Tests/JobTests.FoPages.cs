using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Text.RegularExpressions;
using Dalronia.Pdf;
using Xunit;

namespace Dalronia.Tests
{
    public partial class JobTests
    {
        // A repeated background image wider than its box but shorter than it is tiled down the
        // whole box, not drawn once.
        [Fact]
        public void RepeatedBackgroundShorterThanItsBoxFillsItsHeight()
        {
            MemoryStream png = new MemoryStream();
            using (Bitmap bitmap = new Bitmap(200, 20))
            {
                bitmap.Save(png, ImageFormat.Png);
            }
            string page = SaveAsPdf(Place("b", "PDF", "<fo:root xmlns:fo='http://www.w3.org/1999/XSL/Format'><fo:layout-master-set>"
                + "<fo:simple-page-master master-name='A' page-width='300pt' page-height='300pt'><fo:region-body/></fo:simple-page-master>"
                + "</fo:layout-master-set><fo:page-sequence master-reference='A'><fo:flow flow-name='xsl-region-body'>"
                + "<fo:block-container width='100pt' height='200pt' background-repeat='repeat' background-image='url(data:image/png;base64,"
                + Convert.ToBase64String(png.ToArray()) + ")'><fo:block>Text</fo:block></fo:block-container>"
                + "</fo:flow></fo:page-sequence></fo:root>", "tiles.fo"));
            // The 150 x 15 pt image stands in rows 15 pt apart down to the box's 200 pt bottom.
            Assert.Contains("1 0 0 1 0 -195 cm\nq\n/form0 Do", page);
        }

        // A repeatable-page-master-alternatives with maximum-repeats="2" gives two pages, and the
        // next entry of the page-sequence-master takes the pages after them.
        [Fact]
        public void PageMasterAlternativesStopAtTheirMaximumRepeats()
        {
            MemoryStream file = new MemoryStream();
            Place("b", "PDF", "<fo:root xmlns:fo='http://www.w3.org/1999/XSL/Format'><fo:layout-master-set>"
                + "<fo:simple-page-master master-name='A' page-width='200pt' page-height='200pt'><fo:region-body/></fo:simple-page-master>"
                + "<fo:simple-page-master master-name='B' page-width='300pt' page-height='200pt'><fo:region-body/></fo:simple-page-master>"
                + "<fo:page-sequence-master master-name='S'><fo:repeatable-page-master-alternatives maximum-repeats='2'>"
                + "<fo:conditional-page-master-reference master-reference='A'/></fo:repeatable-page-master-alternatives>"
                + "<fo:repeatable-page-master-alternatives><fo:conditional-page-master-reference master-reference='B'/>"
                + "</fo:repeatable-page-master-alternatives></fo:page-sequence-master></fo:layout-master-set>"
                + "<fo:page-sequence master-reference='S'><fo:flow flow-name='xsl-region-body'><fo:block>One</fo:block>"
                + "<fo:block break-before='page'>Two</fo:block><fo:block break-before='page'>Three</fo:block>"
                + "<fo:block break-before='page'>Four</fo:block></fo:flow></fo:page-sequence></fo:root>", "masters.fo").Save(file, "", null, false);
            Dalronia.Pdf.Document read = PdfFactory.Load(new MemoryStream(file.ToArray()));
            // Pages 1 and 2 are 200 pt wide (A), pages 3 and 4 300 pt (B).
            Assert.Equal(4, read.Writer.Count);
            Assert.Equal(new double[] { 200, 200, 300, 300 }, new double[] { read.Writer[0].MediaBox.Right, read.Writer[1].MediaBox.Right,
                read.Writer[2].MediaBox.Right, read.Writer[3].MediaBox.Right });
        }

        // A footnote's body stands at the foot of the page's region, under the body text.
        [Fact]
        public void FootnoteBodyStandsAtTheFootOfItsRegion()
        {
            string page = SaveAsPdf(Place("b", "PDF", "<fo:root xmlns:fo='http://www.w3.org/1999/XSL/Format'><fo:layout-master-set>"
                + "<fo:simple-page-master master-name='A' page-width='300pt' page-height='200pt' margin='20pt'><fo:region-body/></fo:simple-page-master>"
                + "</fo:layout-master-set><fo:page-sequence master-reference='A'><fo:flow flow-name='xsl-region-body'>"
                + "<fo:block>Main text<fo:footnote><fo:inline>1</fo:inline><fo:footnote-body><fo:block>Note</fo:block></fo:footnote-body>"
                + "</fo:footnote> continues.</fo:block></fo:flow></fo:page-sequence></fo:root>", "footnote.fo"));
            // The text moves are relative: summed up to the note they give its baseline, which lies
            // in the last 10 pt of the region (the region runs from 20 to 180 pt down the page).
            double y = 0;
            foreach (Match move in Regex.Matches(page.Substring(0, page.IndexOf("(Note)Tj")), @"[-\d.]+ ([-\d.]+) Td"))
            {
                y += double.Parse(move.Groups[1].Value, System.Globalization.CultureInfo.InvariantCulture);
            }
            Assert.InRange(y, -180, -170);
        }

        // A change-bar-begin in a list-item-label is stepped over while the label is measured,
        // and the list is laid out.
        [Fact]
        public void ListLabelWithAChangeBarIsLaidOut()
        {
            System.Threading.Tasks.Task<string> run = System.Threading.Tasks.Task.Run(() => SaveAsPdf(Place("b", "PDF",
                "<fo:root xmlns:fo='http://www.w3.org/1999/XSL/Format'><fo:layout-master-set>"
                + "<fo:simple-page-master master-name='A' page-width='300pt' page-height='300pt'><fo:region-body/></fo:simple-page-master>"
                + "</fo:layout-master-set><fo:page-sequence master-reference='A'><fo:flow flow-name='xsl-region-body'><fo:list-block><fo:list-item>"
                + "<fo:list-item-label end-indent='label-end()'><fo:change-bar-begin change-bar-class='c' change-bar-style='solid'/><fo:block>1.</fo:block>"
                + "</fo:list-item-label><fo:list-item-body start-indent='body-start()'><fo:block>Body</fo:block></fo:list-item-body>"
                + "</fo:list-item></fo:list-block></fo:flow></fo:page-sequence></fo:root>", "list.fo")));
            Assert.True(run.Wait(30000));
            Assert.Contains("(1.)Tj", run.Result);
            Assert.Contains("(Body)Tj", run.Result);
        }
    }
}
