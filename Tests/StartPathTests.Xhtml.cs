/*
 * Checks how XhtmlToFoConverter renders italic elements, plain body text, bdo, images inside table
 * cells, and links resolved against a base URI. The tests share two ToFo overloads. The one here
 * wraps the markup in a paragraph and passes a base URI; the one taking a ProgressTracker passes
 * the body unchanged with no base.
 */
using System;
using System.IO;
using System.Text;
using Dalronia.Core;
using Dalronia.HtmlToFo;
using Xunit;

namespace Dalronia.Tests
{
    // XHTML elements and references as XhtmlToFoConverter writes them into XSL-FO.
    public partial class StartPathTests
    {
        [Fact]
        public void ItalicElementsSetTheFontStyle()
        {
            // The first address is made inline by its style and so becomes an fo:inline; the
            // second keeps block display and becomes an fo:block.
            string fo = ToFo("<p><i>a</i> <dfn>b</dfn> <address style='display: inline'>c</address></p><address>d</address>", new ProgressTracker());
            Assert.Contains("<fo:inline font-style=\"italic\">a</fo:inline>", fo);
            Assert.Contains("<fo:inline font-style=\"italic\">b</fo:inline>", fo);
            Assert.Contains("<fo:inline font-style=\"italic\">c</fo:inline>", fo);
            Assert.Contains("<fo:block font-style=\"italic\">d</fo:block>", fo);
            Assert.DoesNotContain("font-family=\"italic\"", fo);
        }

        [Fact]
        public void ABodyOfPlainTextIsWritten()
        {
            // This overload puts the text straight into body, with no element around it.
            string fo = ToFo("Plain text", new ProgressTracker());
            Assert.Contains(">Plain text</fo:block>", fo);
        }

        [Fact]
        public void BdoOverridesTheDirectionOfItsText()
        {
            string fo = ToFo("<p>a<bdo dir='rtl'>bc</bdo></p>", new ProgressTracker());
            Assert.Contains("<fo:bidi-override unicode-bidi=\"bidi-override\" direction=\"rtl\">bc</fo:bidi-override>", fo);
        }

        [Fact]
        public void ImagesInACellAfterOtherContentAreKept()
        {
            // The first cell has text before its image, and the second has a bold run between two
            // images; every image must remain.
            string fo = ToFo("<table><tr><td>t<img src='a.png'/></td><td><img src='b.png'/><b>m</b><img src='c.png'/></td></tr></table>", new ProgressTracker());
            Assert.Contains("<fo:block>t<fo:external-graphic src=\"url(a.png)\" /></fo:block>", fo);
            Assert.Contains("<fo:inline font-weight=\"bold\">m</fo:inline><fo:external-graphic src=\"url(c.png)\" />", fo);
        }

        [Fact]
        public void RelativeLinksResolveAgainstTheBase()
        {
            // More "../" steps than the base has folders stop at the root; an https base keeps its scheme.
            Assert.Contains("external-destination=\"url(/x.html)\"", ToFo("<a href='../../x.html'>x</a>", new Uri("file:///tmp/page.html")));
            Assert.Contains("external-destination=\"url(http://host/x.html)\"", ToFo("<a href='../../../x.html'>x</a>", new Uri("http://host/a/b.html")));
            Assert.Contains("external-destination=\"url(https://host/x.html)\"", ToFo("<a href='../x.html'>x</a>", new Uri("https://host/a/b.html")));
        }

        /// <summary>
        /// Wraps the body in a p inside an XHTML body; baseUri is what relative hrefs resolve
        /// against.
        /// </summary>
        private static string ToFo(string body, Uri baseUri)
        {
            XhtmlBootstrap.Init();
            string xhtml = "<html xmlns='http://www.w3.org/1999/xhtml'><body><p>" + body + "</p></body></html>";
            Stream fo = new XhtmlToFoConverter().Convert(new MemoryStream(Encoding.UTF8.GetBytes(xhtml)), baseUri,
                new XhtmlConfig(new Dalronia.Drawing.Document.PageSetup()), new ProgressTracker());
            return new StreamReader(fo).ReadToEnd();
        }
    }
}
