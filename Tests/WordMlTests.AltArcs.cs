using Xunit;

namespace Dalronia.Tests
{
    public partial class WordMlTests
    {
        [Fact]
        public void AltPathDataSeparatesAnArcFromTheNextCommand()
        {
            // A VML path's ae (a quarter of the ellipse from the right to the bottom) followed by a line: the ALT writer
            // records the arc as EA, its operands and its flag, each command set off by a space.
            string shape = "<v:shape style=\"width:100pt;height:50pt\" filled=\"f\" coordsize=\"21600,21600\" path=\"";
            string page = Render(Pict + shape + "m10800,10800ae10800,10800,21600,21600,0,5898240l0,0e\"/></w:pict></w:r></w:p>", 1);
            Assert.Contains("data=\"M 50,25 L 100,25 EA 50,25 50,-25 0,1.5708 0 L 0,50\"", page);
        }
    }
}
