/*
 * Two XSL-FO layout checks. The first is a dot leader filling a justified last line, read back
 * from the written PDF's first page content. The second is a page-sequence-master whose
 * alternatives pick a master per page, read from the Alt output by each page's label and first
 * text position.
 */
using System.IO;
using System.Text;
using Dalronia.Core;
using Dalronia.Pdf;
using Dalronia.Publisher;
using Xunit;

namespace Dalronia.Tests
{
    public partial class WorkstationPageTests
    {
        [Fact]
        public void DotLeaderOfATocLineIsWrittenAsARowOfDots()
        {
            MemoryStream pdf = new MemoryStream();
            // text-align-last justify lets the leader stretch over what the line leaves between
            // the title and the number.
            using (PublishDocument document = Publish(".fo", Fo("<fo:block font-family=\"DejaVu Sans\" text-align-last=\"justify\">Chapter One<fo:leader leader-pattern=\"dots\"/>3</fo:block>"),
                TransformSourceKind.XslFo, true))
                new Dalronia.Pdf.PdfDocumentWriter(document.Document).Save(pdf, new Log(), 1);
            Dalronia.Pdf.Document read = PdfFactory.Load(new MemoryStream(pdf.ToArray()));
            // The first page's first content stream is decoded and read as ASCII text, so the show
            // and move operators can be matched directly.
            string page = new StreamReader(read.Writer[0].Contents.GetStream(0).GetDecodedStream(), Encoding.ASCII).ReadToEnd();
            // The leader's dots fill the line between the title and the page number.
            Assert.Matches("\\(Chapter One\\) Tj\\s+[\\d.]+ 0 Td\\s+\\(\\.{100,}\\) Tj\\s+[\\d.]+ 0 Td\\s+\\(3\\) Tj", page);
        }

        [Fact]
        public void PageSequenceMasterTakesTheFirstEvenAndOddMasters()
        {
            const string master = "<fo:simple-page-master master-name=\"{0}\" page-width=\"210mm\" page-height=\"297mm\" margin=\"{1}\"><fo:region-body/>{2}</fo:simple-page-master>";
            string alt = Alt(".fo", "<fo:root xmlns:fo=\"http://www.w3.org/1999/XSL/Format\"><fo:layout-master-set>" + string.Format(master, "first", "30mm", "<fo:region-before region-name=\"first-before\" extent=\"10mm\"/>")
                + string.Format(master, "odd", "20mm", "") + string.Format(master, "even", "25mm", "") + "<fo:page-sequence-master master-name=\"book\"><fo:repeatable-page-master-alternatives>"
                + "<fo:conditional-page-master-reference master-reference=\"first\" page-position=\"first\"/><fo:conditional-page-master-reference master-reference=\"odd\" odd-or-even=\"odd\"/>"
                + "<fo:conditional-page-master-reference master-reference=\"even\" odd-or-even=\"even\"/></fo:repeatable-page-master-alternatives></fo:page-sequence-master></fo:layout-master-set>"
                + "<fo:page-sequence master-reference=\"book\" font-family=\"DejaVu Sans\">"
                + "<fo:static-content flow-name=\"first-before\"><fo:block>Head</fo:block></fo:static-content><fo:flow flow-name=\"xsl-region-body\"><fo:block>One</fo:block>"
                + "<fo:block break-before=\"page\">Two</fo:block><fo:block break-before=\"page\">Three</fo:block></fo:flow></fo:page-sequence></fo:root>", TransformSourceKind.XslFo, 3);
            // Page 1 in the first master's 30 mm margin, its header in the region named by region-name; page 2 in the even
            // master's 25 mm, page 3 in the odd master's 20 mm.
            Assert.Matches("label=\"1\">\\s*<group>\\s*<text transform=\"1 0 0 1 85.03937 ", alt);
            // The tempered pieces stop the match from crossing another label, so Head must sit
            // between page 1's label and page 2's. Only the first master has a region-before, so
            // the other pages have no header to show.
            Assert.Matches("label=\"1\">((?!label=)[\\s\\S])*unicodes=\"Head\"((?!label=)[\\s\\S])*label=\"2\"", alt);
            // Each page's first text starts at its left margin: 30 mm = 30 / 25.4 × 72 = 85.03937
            // pt, 25 mm = 70.86614 pt, 20 mm = 56.69291 pt.
            Assert.Matches("label=\"2\">\\s*<group>\\s*<text transform=\"1 0 0 1 70.86614 ", alt);
            Assert.Matches("label=\"3\">\\s*<group>\\s*<text transform=\"1 0 0 1 56.69291 ", alt);
        }
    }
}
