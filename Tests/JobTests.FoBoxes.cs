using Xunit;

namespace Dalronia.Tests
{
    public partial class JobTests
    {
        private static string FoPage(string blocks, string name)
        {
            return SaveAsPdf(Place("b", "PDF", "<fo:root xmlns:fo='http://www.w3.org/1999/XSL/Format'><fo:layout-master-set>"
                + "<fo:simple-page-master master-name='A' page-width='200pt' page-height='300pt'><fo:region-body/></fo:simple-page-master>"
                + "</fo:layout-master-set><fo:page-sequence master-reference='A'><fo:flow flow-name='xsl-region-body'>"
                + blocks + "</fo:flow></fo:page-sequence></fo:root>", name));
        }

        // In the lr-tb writing mode padding-before is the top padding and padding-after the
        // bottom one: a bordered block lays out as with padding-top or padding-bottom.
        [Fact]
        public void PaddingBeforeAndAfterPadTheTopAndBottomOfABlock()
        {
            const string block = "<fo:block border='1pt solid red' {0}='20pt'>X</fo:block><fo:block>Y</fo:block>";
            Assert.Equal(FoPage(string.Format(block, "padding-top"), "top.fo"), FoPage(string.Format(block, "padding-before"), "before.fo"));
            Assert.Equal(FoPage(string.Format(block, "padding-bottom"), "bottom.fo"), FoPage(string.Format(block, "padding-after"), "after.fo"));
        }

        // Letter spacing below the forced precedence is laid out by the spaced layouter; a word
        // without a space, whose word spacing is never resolved, is drawn with the same character
        // spacing as words with a space.
        [Fact]
        public void LetterSpacingWithAPrecedenceSpreadsAWordWithoutSpaces()
        {
            const string block = "<fo:block letter-spacing='2pt' letter-spacing.precedence='1'>{0}</fo:block>";
            string word = FoPage(string.Format(block, "ABCD"), "word.fo"), words = FoPage(string.Format(block, "AB CD"), "words.fo");
            Assert.Contains("(ABCD)Tj", word);
            Assert.Matches(@"\n[1-9][\d.]* Tc\n", word);
            Assert.Equal(System.Text.RegularExpressions.Regex.Match(words, @"\S+ Tc").Value, System.Text.RegularExpressions.Regex.Match(word, @"\S+ Tc").Value);
        }

        // Underlined inlines that touch inside an underlined inline keep their own colours: the
        // outer inline's green line is not drawn again over them.
        [Fact]
        public void TouchingUnderlinedInlinesAreNotUnderlinedAgainByTheirParent()
        {
            string page = FoPage("<fo:block><fo:inline text-decoration='underline' color='green'><fo:inline text-decoration='underline' color='red'>Bb</fo:inline>"
                + "<fo:inline text-decoration='underline' color='blue'>Cc</fo:inline></fo:inline></fo:block>", "underline.fo");
            Assert.Contains("1 0 0 RG", page);
            Assert.Contains("0 0 1 RG", page);
            Assert.DoesNotContain("0 0.501 0 RG", page);
        }
    }
}
