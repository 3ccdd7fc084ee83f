using Xunit;

namespace Dalronia.Tests
{
    public partial class WordMlTests
    {
        private const string Styles = "<w:styles><w:style w:type=\"paragraph\" w:default=\"on\" w:styleId=\"Normal\"><w:name w:val=\"Normal\"/>"
            + "<w:rPr><w:rFonts w:ascii=\"DejaVu Sans\"/><w:sz w:val=\"20\"/></w:rPr></w:style><w:style w:type=\"paragraph\" w:styleId=\"H\">"
            + "<w:name w:val=\"heading 1\"/><w:basedOn w:val=\"Normal\"/><w:pPr><w:jc w:val=\"center\"/></w:pPr><w:rPr><w:sz w:val=\"32\"/></w:rPr></w:style>"
            + "<w:style w:type=\"character\" w:styleId=\"C\"><w:name w:val=\"Big\"/><w:rPr><w:color w:val=\"0000FF\"/><w:sz w:val=\"24\"/></w:rPr></w:style></w:styles>";

        [Fact]
        public void WordMlStylesApplyToParagraphsAndRuns()
        {
            string page = Render("<w:p><w:pPr><w:pStyle w:val=\"H\"/></w:pPr><w:r><w:t>Title</w:t></w:r></w:p>"
                + "<w:p><w:r><w:t>Body </w:t></w:r><w:r><w:rPr><w:rStyle w:val=\"C\"/></w:rPr><w:t>big</w:t></w:r></w:p>", 1, Styles);
            // H is based on Normal: its own w:sz (16 pt) wins over Normal's, its w:jc centres the line.
            Assert.Contains("<text transform=\"1 0 0 1 288.60938 705.14844\" unicodes=\"Title\" glyphs=\"55;76;87;79;72\" font=\"{Font1}\" em=\"16\"", page);
            // A paragraph with no w:pStyle takes the default paragraph style (10 pt, black), a run its w:rStyle (12 pt, blue).
            Assert.Contains("<text transform=\"1 0 0 1 72 690.23633\" unicodes=\"Body\" glyphs=\"37;82;71;92\" font=\"{Font1}\" em=\"10\" fill=\"sRGB(0,0,0)\"", page);
            Assert.Contains("unicodes=\"big\" glyphs=\"69;76;74\" font=\"{Font1}\" em=\"12\" fill=\"sRGB(0,0,1)\"", page);
        }

        [Fact]
        public void WordMlListsNumberTheirParagraphs()
        {
            const string item = "<w:p><w:pPr><w:listPr><w:ilvl w:val=\"0\"/><w:ilfo w:val=\"1\"/></w:listPr></w:pPr><w:r><w:t>";
            string page = Render(item + "One</w:t></w:r></w:p>" + item + "Two</w:t></w:r></w:p>", 1,
                "<w:lists><w:listDef w:listDefId=\"5\"><w:lvl w:ilvl=\"0\"><w:start w:val=\"1\"/><w:nfc w:val=\"1\"/><w:lvlText w:val=\"%1.\"/>"
                + "<w:pPr><w:ind w:left=\"720\" w:hanging=\"360\"/></w:pPr></w:lvl></w:listDef><w:list w:ilfo=\"1\"><w:ilst w:val=\"5\"/></w:list></w:lists>" + Styles);
            // w:ilfo 1 is the w:list over w:listDef 5, whose level 0 counts in upper Roman (w:nfc 1) from 1: each item's label
            // stands at the hanging indent (1440 + 720 - 360 twips), its text at the tab to the left indent.
            Assert.Contains("<text transform=\"1 0 0 1 90 710.71777\" unicodes=\"I.\" glyphs=\"44;17\" font=\"{Font1}\" em=\"10\"", page);
            Assert.Contains("<text transform=\"1 0 0 1 108 710.71777\" unicodes=\"One\"", page);
            Assert.Contains("<text transform=\"1 0 0 1 90 699.07715\" unicodes=\"II.\"", page);
        }

        [Fact]
        public void WordMlDocPrSetsTheDefaultTabStop()
        {
            string page = Render("<w:p><w:r><w:t>A</w:t><w:tab/><w:t>B</w:t></w:r></w:p>", 1, Styles + "<w:docPr><w:defaultTabStop w:val=\"1440\"/></w:docPr>");
            // The tab goes to the first default stop, 1440 twips from the margin (720 without w:docPr).
            Assert.Contains("<text transform=\"1 0 0 1 144 710.71777\" unicodes=\"B\"", page);
        }

        [Fact]
        public void WordMlRunFontsTakeTheWord2003AttributeNames()
        {
            // w:h-ansi names the font of the characters beyond ASCII (the é), as w:hAnsi does in Word 2007.
            string page = Render("<w:p><w:r><w:rPr><w:rFonts w:ascii=\"DejaVu Sans\" w:h-ansi=\"DejaVu Sans\"/></w:rPr><w:t>caf\u00e9</w:t></w:r></w:p>", 1);
            Assert.Contains("unicodes=\"\u00e9\" glyphs=\"171\" font=\"{Font1}\"", page);
        }
    }
}
