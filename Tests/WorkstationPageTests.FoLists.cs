/*
 * Lays out a list with a nested list as one FO page and checks where label and body text start,
 * worked from the margin and the provisional distances.
 */
using Xunit;

namespace Dalronia.Tests
{
    public partial class WorkstationPageTests
    {
        [Fact]
        public void ListBodyStartsAtTheProvisionalDistanceBetweenStarts()
        {
            const string item = "<fo:list-item><fo:list-item-label end-indent=\"label-end()\"><fo:block text-align=\"end\">{0}</fo:block></fo:list-item-label>"
                + "<fo:list-item-body start-indent=\"body-start()\"><fo:block>{1}</fo:block>{2}</fo:list-item-body></fo:list-item>";
            string alt = Alt(".fo", Fo("<fo:list-block font-family=\"DejaVu Sans\" provisional-distance-between-starts=\"12mm\" provisional-label-separation=\"3mm\">"
                + string.Format(item, "1.", "Outer", "<fo:list-block provisional-distance-between-starts=\"10mm\">" + string.Format(item, "a)", "Inner", "") + "</fo:list-block>")
                + "</fo:list-block>"), Dalronia.Publisher.TransformSourceKind.XslFo, 1);
            // The body 12 mm in from the 56.69 pt margin, the label ending 3 mm before it (at 82.2 pt); the nested body 10 mm further.
            Assert.Contains("<text transform=\"1 0 0 1 72.66371 -65.97514\" unicodes=\"1.\"", alt);
            // 56.69291 + 12 mm (34.01575) = 90.70866. The label ends 3 mm (8.50394) earlier at
            // 82.20472, and "1." right-aligned to that end starts at 72.66371.
            Assert.Contains("<text transform=\"1 0 0 1 90.70866 -65.97514\" unicodes=\"Outer\"", alt);
            // 90.70866 + 10 mm (28.34646) = 119.05512, on the next line, 77.61576 − 65.97514 =
            // 11.64062 pt lower.
            Assert.Contains("<text transform=\"1 0 0 1 119.05512 -77.61576\" unicodes=\"Inner\"", alt);
        }
    }
}
