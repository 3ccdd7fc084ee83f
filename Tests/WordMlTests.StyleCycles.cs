using Xunit;

namespace Dalronia.Tests
{
    public partial class WordMlTests
    {
        [Fact]
        public void WordMlStylesBasedOnEachOtherAreStillLaidOut()
        {
            // A is based on B and B on A: resolving A's inherited values comes back to A.
            string page = Render("<w:p><w:pPr><w:pStyle w:val=\"A\"/></w:pPr><w:r><w:t>Loop</w:t></w:r></w:p>", 1,
                "<w:styles><w:style w:type=\"paragraph\" w:styleId=\"A\"><w:name w:val=\"A\"/><w:basedOn w:val=\"B\"/>"
                + "<w:rPr><w:rFonts w:ascii=\"DejaVu Sans\"/></w:rPr></w:style><w:style w:type=\"paragraph\" w:styleId=\"B\"><w:name w:val=\"B\"/>"
                + "<w:basedOn w:val=\"A\"/><w:rPr><w:sz w:val=\"32\"/></w:rPr></w:style></w:styles>");
            Assert.Contains("unicodes=\"Loop\"", page);
        }
    }
}
