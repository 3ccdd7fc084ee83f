using System.Linq;
using Dalronia.Publisher;
using Xunit;

namespace Dalronia.Tests
{
    // HTML and XSL-FO lines and blocks through the Workstation's format job (the helpers of WorkstationPageTests).
    public partial class WorkstationPageTests
    {
        [Fact]
        public void InlineRunsFollowTheWordBeforeAndLinesWrapInsideTheMargins()
        {
            string html = Alt(".html", "<html><body style=\"font-family: 'DejaVu Sans'\"><p>One <b>two</b> three <b>four</b> five</p><p>"
                + string.Concat(Enumerable.Repeat("wrapping <b>words</b> ", 30)) + "</p></body></html>", TransformSourceKind.Html, 1);
            string fo = Alt(".fo", Fo("<fo:block font-family=\"DejaVu Sans\"><fo:block>One <fo:inline font-weight=\"bold\">two</fo:inline> three <fo:inline font-weight=\"bold\">four</fo:inline> five</fo:block><fo:block>"
                + string.Concat(Enumerable.Repeat("wrapping words ", 30)) + "<fo:inline font-weight=\"bold\">end</fo:inline></fo:block></fo:block>"), TransformSourceKind.XslFo, 1);
            // " three " runs on from the end of "two", "four" a space after it, " five" from the end of "four".
            Assert.Contains("<text transform=\"1 0 0 1 80.79004 826.60754\" unicodes=\"four\"", html);
            Assert.Contains("<text transform=\"1 0 0 1 100.87793 826.60754\" unicodes=\"five\"", html);
            Assert.Contains("<text transform=\"1 0 0 1 131.48295 -65.97514\" unicodes=\"four\"", fo);
            Assert.Contains("<text transform=\"1 0 0 1 151.57084 -65.97514\" unicodes=\"five\"", fo);
            // Seven pairs fill an HTML line up to x 583 (the margin at 589), the next line starts at the margin; eleven
            // words to an FO line (up to 516, the margin at 538.6) leave "end" after five words on the sixth line.
            Assert.Contains("<text transform=\"1 0 0 1 553.1582 804.96691\" unicodes=\"words\"", html);
            Assert.Contains("<text transform=\"1 0 0 1 6 793.32629\" unicodes=\"wrapping\"", html);
            Assert.Contains("<text transform=\"1 0 0 1 255.63823 -135.81889\" unicodes=\"end\"", fo);
        }

        [Fact]
        public void MarginBesideABorderOrPaddingCollapsesWithTheSpaceBefore()
        {
            string html = Alt(".html", "<html><body style=\"font-family: 'DejaVu Sans'\"><p>First</p><p style=\"border: 1pt solid blue\">Bordered</p><p style=\"padding: 2pt\">Padded</p>"
                + "<p style=\"margin-top: 7pt; margin-bottom: 13pt\">Spaced</p><p style=\"margin-top: 7pt; border: 1pt solid red\">Last</p></body></html>", TransformSourceKind.Html, 1);
            string fo = Alt(".fo", Fo("<fo:block font-family=\"DejaVu Sans\"><fo:block space-after=\"10pt\">First</fo:block><fo:block space-before=\"10pt\" space-after=\"10pt\" border=\"1pt solid blue\">Bordered</fo:block>"
                + "<fo:block margin-top=\"10pt\" margin-bottom=\"13pt\" padding=\"2pt\">Padded</fo:block><fo:block space-before=\"7pt\" border=\"1pt solid red\">Last</fo:block></fo:block>"), TransformSourceKind.XslFo, 1);
            // Each line (11.64 pt) stands the larger of the two spaces between (10, or 13 over 7) below the one before, plus
            // the borders (1 pt) and padding (2 pt) between them.
            Assert.Contains("<text transform=\"1 0 0 1 7 803.96691\" unicodes=\"Bordered\"", html);
            Assert.Contains("<text transform=\"1 0 0 1 7 730.04504\" unicodes=\"Last\"", html);
            Assert.Contains("<text transform=\"1 0 0 1 57.69291 -88.61576\" unicodes=\"Bordered\"", fo);
            Assert.Contains("<text transform=\"1 0 0 1 57.69291 -140.89701\" unicodes=\"Last\"", fo);
        }
    }
}
