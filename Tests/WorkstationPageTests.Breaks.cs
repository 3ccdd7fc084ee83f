using System.Linq;
using Dalronia.Publisher;
using Xunit;

namespace Dalronia.Tests
{
    // Line breaks before an inline run through the Workstation's format job (the helpers of WorkstationPageTests).
    public partial class WorkstationPageTests
    {
        [Fact]
        public void BoldWordThatDoesNotFitGoesWholeToTheNextLine()
        {
            string html = Alt(".html", "<html><body style=\"font-family: 'DejaVu Sans'\"><p>a "
                + string.Concat(Enumerable.Repeat("wrapping <b>words</b> ", 30)) + "</p></body></html>", TransformSourceKind.Html, 1);
            string fo = Alt(".fo", Fo("<fo:block font-family=\"DejaVu Sans\"><fo:block>a "
                + string.Concat(Enumerable.Repeat("wrapping <fo:inline font-weight=\"bold\">words</fo:inline> ", 30)) + "</fo:block></fo:block>"), TransformSourceKind.XslFo, 1);
            // The first line ends with "wrapping" and its space; the bold "words" after it starts the second line whole.
            Assert.Contains("<text transform=\"1 0 0 1 509.53027 826.60754\" unicodes=\"wrapping\"", html);
            Assert.Contains("<text transform=\"1 0 0 1 6 814.96691\" unicodes=\"words\"", html);
            Assert.Contains("<text transform=\"1 0 0 1 477.3228 -65.97514\" unicodes=\"wrapping\"", fo);
            Assert.Contains("<text transform=\"1 0 0 1 56.69291 -77.61576\" unicodes=\"words\"", fo);
        }
    }
}
