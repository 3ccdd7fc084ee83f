using Dalronia.Publisher;
using Xunit;

namespace Dalronia.Tests
{
    // HTML <sup>/<sub> and vertical-align: super/sub (the helpers of WorkstationPageTests).
    public partial class WorkstationPageTests
    {
        [Fact]
        public void SuperscriptIsRaisedAndSubscriptLowered()
        {
            string html = Alt(".html", "<html><body style=\"font-family: 'DejaVu Sans'\"><p>base x<sup>sup</sup> y<sub>sub</sub> z"
                + "<span style=\"vertical-align: super\">vsup</span> w<span style=\"vertical-align: sub\">vsub</span></p></body></html>", TransformSourceKind.Html, 1);
            // The baseline is at 825.49; the scripts move by the font's OS/2 script offsets at their own size (0.83em for sup/sub).
            Assert.Contains("<text transform=\"1 0 0 1 6 825.48937\" unicodes=\"basex\"", html);
            Assert.Contains("<text transform=\"1 0 0 1 38.93457 829.47321\" unicodes=\"sup\"", html);
            Assert.Contains("<text transform=\"1 0 0 1 62.88452 824.33029\" unicodes=\"sub\"", html);
            Assert.Contains("<text transform=\"1 0 0 1 86.16553 830.28918\" unicodes=\"vsup\"", html);
            Assert.Contains("<text transform=\"1 0 0 1 121.33643 824.09289\" unicodes=\"vsub\"", html);
        }
    }
}
