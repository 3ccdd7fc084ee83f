using Dalronia.Publisher;
using Xunit;

namespace Dalronia.Tests
{
    // HTML lines holding an inline of a larger font size (the helpers of WorkstationPageTests).
    public partial class WorkstationPageTests
    {
        [Fact]
        public void LargerInlineTextMakesItsLineTallerAndItsBackgroundCoversIt()
        {
            string html = Alt(".html", "<html><body style=\"font-family: 'DejaVu Sans'\"><p>first line</p><p>small <span style='font-size:30pt'>BIG</span> small</p><p>next line</p>"
                + "<p>x <span style='font-size:20pt; background-color: yellow'>bg</span> y</p></body></html>", TransformSourceKind.Html, 1);
            // The 30 pt run lowers its line's baseline by its ascent (22.26 pt where the 10 pt line has 9.28), and the lines after it follow.
            Assert.Contains("<text transform=\"1 0 0 1 6 791.98351\" unicodes=\"small\"", html);
            Assert.Contains("<text transform=\"1 0 0 1 6 770.34289\" unicodes=\"nextline\"", html);
            // The 20 pt inline's background runs from its glyphs' descent (4.16 pt below the baseline) to their ascent (15.2 pt above).
            Assert.Contains("<path path-data=\"M 15.09668,738.62902 L 40.4873,738.62902 L 40.4873,757.98449 L 15.09668,757.98449 Z\" fill=\"sRGB(1,1,0)\" />", html);
            Assert.Contains("<text transform=\"1 0 0 1 15.09668 742.78918\" unicodes=\"bg\"", html);
        }
    }
}
