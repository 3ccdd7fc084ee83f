using Dalronia.Publisher;
using Xunit;

namespace Dalronia.Tests
{
    // The border-before shorthand of XSL-FO beside its own colour (Border.BorderParser).
    public partial class WorkstationPageTests
    {
        [Fact]
        public void BorderBeforeColourAfterItsShorthandIsDrawn()
        {
            string alt = Alt(".fo", Fo("<fo:block font-family=\"DejaVu Sans\" border-before=\"2pt solid red\" border-before-color=\"blue\">One</fo:block>"),
                TransformSourceKind.XslFo, 1);
            // The colour given after the shorthand wins, as it does for border-after.
            Assert.Contains("<path path-data=\"M 56.69291,-57.69291 L 538.58268,-57.69291\" stroke=\"sRGB(0,0,1)\" stroke-line-width=\"2\" />", alt);
            Assert.DoesNotContain("stroke=\"sRGB(1,0,0)\"", alt);
        }
    }
}
