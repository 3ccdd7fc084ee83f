using Xunit;

namespace Dalronia.Tests
{
    public partial class WordMlTests
    {
        [Fact]
        public void VmlPolylineWithoutAWholePointLeavesTheRestOfThePage()
        {
            // points holds a single number, so no point: the polyline takes its default line and the page is laid out.
            string page = Render("<w:p><w:r><w:t>Above</w:t></w:r></w:p>" + Pict + "<v:polyline points=\"5pt\" strokecolor=\"blue\"/></w:pict></w:r></w:p>", 1);
            Assert.Contains("unicodes=\"Above\"", page);
            Assert.Contains("stroke=\"sRGB(0,0,1)\"", page);
        }
    }
}
