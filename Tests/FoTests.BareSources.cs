using System.IO;
using Xunit;

namespace Dalronia.Tests
{
    public partial class FoTests
    {
        // A src written as a bare file name, without url(...), that starts with the letter u is
        // read as the file name, so the graphic is drawn rather than the missing-image box.
        [Fact]
        public void BareSourceStartingWithUIsDrawn()
        {
            string name = "u" + Path.GetRandomFileName() + ".svg";
            string path = Path.Combine(Path.GetTempPath(), name);
            File.WriteAllText(path, "<svg xmlns=\"http://www.w3.org/2000/svg\" width=\"40\" height=\"20\"><rect width=\"40\" height=\"20\" fill=\"blue\"/></svg>");
            try
            {
                string page = Render("<fo:block><fo:external-graphic src=\"" + name + "\"/></fo:block>");
                // The drawing (40 x 20 px = 30 x 15 pt) at the region's corner, its rectangle in blue.
                Assert.Contains("<form form-link=\"{Form1}\" bbox=\"56.693 -71.693 30 15\" />", page);
                Assert.Contains("<path path-data=\"M 0,15 L 30,15 L 30,0 L 0,0 Z\" fill=\"sRGB(0,0,1)\" />", page);
            }
            finally
            {
                File.Delete(path);
            }
        }
    }
}
