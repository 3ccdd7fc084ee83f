using Xunit;

namespace Dalronia.Tests
{
    public partial class WordMlTests
    {
        [Fact]
        public void SectionBreakWhoseTypeHasNoValueIsLaidOut()
        {
            // A paragraph ends a section whose w:type carries no w:val; the next section starts on a new page.
            string run = "<w:r><w:rPr><w:rFonts w:ascii=\"DejaVu Sans\"/></w:rPr>";
            string pages = Render("<w:p><w:pPr><w:sectPr><w:type/><w:pgSz w:w=\"12240\" w:h=\"15840\"/><w:pgMar w:top=\"1440\" w:right=\"1440\" "
                + "w:bottom=\"1440\" w:left=\"1440\"/></w:sectPr></w:pPr>" + run + "<w:t>One</w:t></w:r></w:p><w:p>" + run + "<w:t>Two</w:t></w:r></w:p>", 2);
            Assert.Contains("unicodes=\"One\"", pages);
            Assert.Matches("<page [^>]*label=\"2\">[\\s\\S]*unicodes=\"Two\"", pages);
        }
    }
}
