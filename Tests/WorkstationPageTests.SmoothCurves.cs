using System.Text.RegularExpressions;
using Dalronia.Publisher;
using Xunit;

namespace Dalronia.Tests
{
    // SVG smooth curve commands that repeat their coordinates after a line.
    public partial class WorkstationPageTests
    {
        // The first T after a line has its control point at the current point; the second
        // reflects that one, in the absolute and the relative form alike.
        [Fact]
        public void RepeatedSmoothQuadraticReflectsThePreviousControlPoint()
        {
            string alt = Alt(".svg", "<svg xmlns=\"http://www.w3.org/2000/svg\" width=\"200pt\" height=\"120pt\" viewBox=\"0 0 200 120\">"
                + "<path d=\"M 0 50 L 10 50 T 50 50 90 10\" fill=\"none\" stroke=\"red\"/><path d=\"M 0 50 l 10 0 t 40 0 40 -40\" fill=\"none\" stroke=\"red\"/></svg>", TransformSourceKind.Svg, 1);
            Assert.Equal(2, Regex.Matches(alt, Regex.Escape("path-data=\"M 0,82.5 L 7.5,82.5 Q 7.5,82.5 37.5,82.5 Q 67.5,82.5 67.5,112.5\"")).Count);
        }

        // The second S segment's first control point is the first segment's second one, (30,10),
        // reflected through (50,50).
        [Fact]
        public void RepeatedSmoothCubicReflectsThePreviousControlPoint()
        {
            string alt = Alt(".svg", "<svg xmlns=\"http://www.w3.org/2000/svg\" width=\"200pt\" height=\"120pt\" viewBox=\"0 0 200 120\">"
                + "<path d=\"M 0 50 L 10 50 S 30 10 50 50 90 90 130 50\" fill=\"none\" stroke=\"red\"/><path d=\"M 0 50 l 10 0 s 20 -40 40 0 40 40 80 0\" fill=\"none\" stroke=\"red\"/></svg>", TransformSourceKind.Svg, 1);
            Assert.Equal(2, Regex.Matches(alt, Regex.Escape("path-data=\"M 0,82.5 L 7.5,82.5 C 7.5,82.5 22.5,112.5 37.5,82.5 C 52.5,52.5 67.5,52.5 97.5,82.5\"")).Count);
        }
    }
}
