using Dalronia.Publisher;
using Xunit;

namespace Dalronia.Tests
{
    // XSL-FO text-decoration (the helpers of WorkstationPageTests).
    public partial class WorkstationPageTests
    {
        [Fact]
        public void FoTextDecorationDrawsLinesUnderAndThroughTheText()
        {
            string alt = Alt(".fo", Fo("<fo:block font-family=\"DejaVu Sans\"><fo:inline text-decoration=\"underline\">under</fo:inline> "
                + "<fo:inline text-decoration=\"line-through\">strike</fo:inline></fo:block>"), TransformSourceKind.XslFo, 1);
            // Baseline at -65.98; the underline at the font's underline position (-40/2048 em), line-through at half the x-height.
            Assert.Contains("<path path-data=\"M 56.69291,-66.17045 L 85.98002,-66.17045\" stroke=\"sRGB(0,0,0)\" stroke-line-width=\"0.43945\" />", alt);
            Assert.Contains("<path path-data=\"M 89.15873,-63.24076 L 117.1226,-63.24076\" stroke=\"sRGB(0,0,0)\" stroke-line-width=\"0.43945\" />", alt);
        }
    }
}
