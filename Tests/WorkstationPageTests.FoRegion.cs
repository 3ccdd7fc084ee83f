using Dalronia.Publisher;
using Xunit;

namespace Dalronia.Tests
{
    // XSL-FO separate cell borders and region-body margins through the Workstation's format job.
    public partial class WorkstationPageTests
    {
        [Fact]
        public void SeparateCellBordersStandAroundTheirOwnColumn()
        {
            string alt = Alt(".fo", Fo("<fo:block font-family=\"DejaVu Sans\"><fo:table border-collapse=\"separate\" border-separation=\"4pt\">"
                + "<fo:table-column column-width=\"100pt\"/><fo:table-column column-width=\"100pt\"/><fo:table-body><fo:table-row>"
                + "<fo:table-cell border=\"1pt solid blue\"><fo:block>A1</fo:block></fo:table-cell><fo:table-cell border=\"1pt solid red\"><fo:block>B1</fo:block></fo:table-cell>"
                + "</fo:table-row></fo:table-body></fo:table></fo:block>"), TransformSourceKind.XslFo, 1);
            // B1's start side stands just before its text (161.69), 4 pt past A1's end side (156.19), not at the table's start.
            Assert.Contains("<text transform=\"1 0 0 1 161.69291 -68.97514\" unicodes=\"B1\"", alt);
            Assert.Contains("<path path-data=\"M 161.19291,-58.69291 L 161.19291,-72.33354\" stroke=\"sRGB(1,0,0)\" />", alt);
            Assert.Contains("<path path-data=\"M 156.19291,-58.69291 L 156.19291,-72.33354\" stroke=\"sRGB(0,0,1)\" />", alt);
        }

        [Fact]
        public void SeparateBordersOfARowSpanRunDownToItsLastRow()
        {
            string alt = Alt(".fo", Fo("<fo:block font-family=\"DejaVu Sans\"><fo:table border-collapse=\"separate\" border-separation=\"4pt\">"
                + "<fo:table-column column-width=\"100pt\"/><fo:table-column column-width=\"100pt\"/><fo:table-body><fo:table-row>"
                + "<fo:table-cell border=\"1pt solid blue\" number-rows-spanned=\"2\"><fo:block>A1</fo:block></fo:table-cell><fo:table-cell border=\"1pt solid red\"><fo:block>B1</fo:block></fo:table-cell>"
                + "</fo:table-row><fo:table-row><fo:table-cell border=\"1pt solid green\"><fo:block>B2</fo:block><fo:block>B2b</fo:block></fo:table-cell></fo:table-row></fo:table-body></fo:table></fo:block>"), TransformSourceKind.XslFo, 1);
            // A1's sides go down through its first row, then its last row, and its after side meets B2's.
            Assert.Contains("<path path-data=\"M 61.19291,-58.69291 L 61.19291,-74.33354\" stroke=\"sRGB(0,0,1)\" />", alt);
            Assert.Contains("<path path-data=\"M 61.19291,-74.33354 L 61.19291,-101.61479\" stroke=\"sRGB(0,0,1)\" />", alt);
            Assert.Contains("<path path-data=\"M 61.69291,-101.11479 L 155.69291,-101.11479\" stroke=\"sRGB(0,0,1)\" />", alt);
            Assert.Contains("<path path-data=\"M 161.69291,-101.11479 L 255.69291,-101.11479\" stroke=\"sRGB(0,0.50196,0)\" />", alt);
        }

        [Fact]
        public void RegionBodyMarginsMoveTheFlowIn()
        {
            string alt = Alt(".fo", Fo("<fo:block font-family=\"DejaVu Sans\" background-color=\"yellow\">Body</fo:block>")
                .Replace("<fo:region-body/>", "<fo:region-body margin-top=\"30pt\" margin-left=\"30pt\"/>"), TransformSourceKind.XslFo, 1);
            // The flow starts 30 pt below and right of the page margins (56.69 pt); its end edge stays at the page's (538.58 pt).
            Assert.Contains("<path path-data=\"M 86.69291,-98.33354 L 538.58268,-98.33354 L 538.58268,-86.69291 L 86.69291,-86.69291 Z\" fill=\"sRGB(1,1,0)\" />", alt);
            Assert.Contains("<text transform=\"1 0 0 1 86.69291 -95.97514\" unicodes=\"Body\"", alt);
        }
    }
}
