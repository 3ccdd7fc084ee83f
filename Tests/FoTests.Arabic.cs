using Xunit;

namespace Dalronia.Tests
{
    public partial class FoTests
    {
        [Fact]
        public void ArabicAlefWithHamzaAndThalTakeTheirJoinedForms()
        {
            // beh alef-with-hamza, then beh thal beh: the alef and the thal join the beh before them, so they take their
            // final forms (DejaVu Sans: U+FE91 5259, U+FE84 5246, U+FEAC 5286; the last beh stands alone, U+0628 1366).
            string page = Render("<fo:block font-family=\"DejaVu Sans\">\u0628\u0623 \u0628\u0630\u0628</fo:block>");
            Assert.Contains("glyphs=\"5259;5246;5259;5286;1366\"", page);
        }
    }
}
