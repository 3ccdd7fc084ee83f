/*
 * Turns a two-item WordML list into XSL-FO text with the WordML converter, then checks which
 * spacing attributes each item's block carries.
 */
using System.IO;
using System.Text;
using Dalronia.Core;
using Xunit;

namespace Dalronia.Tests
{
    public partial class WordMlTests
    {
        // The first item's style spaces it 72 pt before; the list level spaces its items 0 after. The second item, with no
        // style, takes the level's spacing only, not the first item's style spacing.
        [Fact]
        public void ListLevelSpacingIsNotTakenFromAnEarlierItem()
        {
            Dalronia.WordML.WordBootstrap.Init();
            // The paragraph template for a list item, with {0} as its text: level 0 of w:ilfo 1.
            // The first item's w:pPr opens with its w:pStyle before this.
            string item = "<w:listPr><w:ilvl w:val='0'/><w:ilfo w:val='1'/></w:listPr></w:pPr><w:r><w:t>{0}</w:t></w:r></w:p>";
            // w:ilfo 1 maps through w:ilst 0 to w:listDef 0. The style's 1440 twips before is 72
            // pt.
            string xml = "<?xml version='1.0'?><w:wordDocument xmlns:w='http://schemas.microsoft.com/office/word/2003/wordml'><w:styles>"
                + "<w:style w:type='paragraph' w:styleId='Spaced'><w:name w:val='Spaced'/><w:pPr><w:spacing w:before='1440'/></w:pPr></w:style></w:styles>"
                + "<w:lists><w:listDef w:listDefId='0'><w:lvl w:ilvl='0'><w:start w:val='1'/><w:lvlText w:val='%1.'/><w:pPr><w:spacing w:after='0'/>"
                + "<w:ind w:left='720' w:hanging='360'/></w:pPr></w:lvl></w:listDef><w:list w:ilfo='1'><w:ilst w:val='0'/></w:list></w:lists><w:body>"
                + "<w:p><w:pPr><w:pStyle w:val='Spaced'/>" + string.Format(item, "One") + "<w:p><w:pPr>" + string.Format(item, "Two")
                + "<w:sectPr><w:pgSz w:w='11906' w:h='16838'/></w:sectPr></w:body></w:wordDocument>";
            Dalronia.WordML.WordOptions options = new Dalronia.Xml2PDF.Xml2PdfOptions().GetChild("word") as Dalronia.WordML.WordOptions;
            Stream fo = new Dalronia.WordML.WordMLConverter().ConvertToStream(new MemoryStream(Encoding.UTF8.GetBytes(xml)), options, new ProgressTracker());
            string text = new StreamReader(fo).ReadToEnd();
            // The first block keeps the style's margin-top (1440 twips times 0.05) along with the
            // level's margin-bottom and 720-twip indent.
            Assert.Contains("<fo:block font-size=\"20*0.5pt\" margin-top=\"1440pt*0.05\" margin-bottom=\"0pt\" start-indent=\"720pt*0.05\"", text);
            // Because margin-bottom follows fo:block directly, this block carries no margin-top.
            Assert.Contains("<fo:block margin-bottom=\"0pt\" start-indent=\"720pt*0.05\"", text);
        }
    }
}
