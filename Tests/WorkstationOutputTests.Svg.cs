/*
 * Checks that SvgWriter places an XSL-FO external graphic where the PDF output does. Open lays out
 * an A5 page with 20 mm margins that holds one 40 pt graphic of mark.svg. The writer saves it at
 * 72 into memory, and the saved UTF-8 text must hold one use element with the expected matrix.
 */
using System.IO;
using System.Text;
using Dalronia.Publisher;
using Dalronia.Publisher.Rendering.Svg;
using Xunit;

namespace Dalronia.Tests
{
    public partial class WorkstationOutputTests
    {
        [Fact]
        public void SvgPlacesAnFoGraphicAsThePdfDoes()
        {
            MemoryStream svg = new MemoryStream();
            // Given the FO text, Open writes it to page.fo and loads that as XSL-FO instead of the
            // SVG page.
            using (PublishDocument document = Open(new PublisherSection(), "<fo:root xmlns:fo=\"http://www.w3.org/1999/XSL/Format\"><fo:layout-master-set>"
                + "<fo:simple-page-master master-name=\"A5\" page-width=\"148mm\" page-height=\"210mm\" margin=\"20mm\"><fo:region-body/></fo:simple-page-master>"
                + "</fo:layout-master-set><fo:page-sequence master-reference=\"A5\"><fo:flow flow-name=\"xsl-region-body\">"
                + "<fo:block><fo:external-graphic src=\"url(mark.svg)\" content-width=\"40pt\" content-height=\"40pt\"/></fo:block></fo:flow></fo:page-sequence></fo:root>"))
                new SvgWriter(document.Document).Save(svg, new Log(), 72);
            // mark.svg (a 7.5 pt square) scaled to 40 pt, its top-left corner at the region's, 20 mm in from the page's.
            Assert.Contains("<use xlink:href=\"#Form1\" transform=\"matrix(5.33333,0,0,5.33333,56.69291,56.69291)\" />", Encoding.UTF8.GetString(svg.ToArray()));
        }
    }
}
