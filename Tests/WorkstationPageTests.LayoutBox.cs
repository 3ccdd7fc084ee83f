using Dalronia.Publisher;
using Xunit;

namespace Dalronia.Tests
{
    // A right-to-left table with separate borders is its left-to-right twin mirrored.
    public partial class WorkstationPageTests
    {
        [Fact]
        public void FoRightToLeftSeparateTableMirrorsItsLeftToRightTwin()
        {
            string table = "<fo:block font-family=\"DejaVu Sans\"><fo:table writing-mode=\"{0}\" border-collapse=\"separate\" border-separation=\"10pt\" border=\"2pt solid green\">"
                + "<fo:table-body><fo:table-row><fo:table-cell border=\"1pt solid blue\"><fo:block>AAA</fo:block></fo:table-cell>"
                + "<fo:table-cell border=\"1pt solid blue\"><fo:block>BBBBBB</fo:block></fo:table-cell>"
                + "<fo:table-cell border=\"1pt solid blue\"><fo:block>CC</fo:block></fo:table-cell></fo:table-row></fo:table-body></fo:table></fo:block>";
            string ltr = Alt(".fo", Fo(string.Format(table, "lr-tb")), TransformSourceKind.XslFo, 1);
            string rtl = Alt(".fo", Fo(string.Format(table, "rl-tb")), TransformSourceKind.XslFo, 1);
            // The table's before border runs 133.65 pt in both: each edge column takes half the
            // separation and half the table border once, on its own outer side.
            Assert.Contains("path-data=\"M 57.69291,-56.69291 L 191.34233,-56.69291\"", ltr);
            Assert.Contains("path-data=\"M 193.34233,-56.69291 L 59.69291,-56.69291\"", rtl);
            // Each cell keeps its text on one line, the first cell on the right.
            Assert.Contains("1 0 0 1 160.81987 -71.97514\" unicodes=\"AAA\"", rtl);
            Assert.Contains("unicodes=\"BBBBBB\"", rtl);
        }
    }
}
