using Xunit;

namespace Dalronia.Tests
{
    public partial class JobTests
    {
        private const string WordMlStart = "<?xml version='1.0'?><w:wordDocument xmlns:w='http://schemas.microsoft.com/office/word/2003/wordml'"
            + " xmlns:v='urn:schemas-microsoft-com:vml'>";

        // A v:group with no style attribute opens no container, so it closes none: the paragraphs
        // around it are laid out.
        [Fact]
        public void WordMlGroupWithoutStyleKeepsTheText()
        {
            string page = SaveAsPdf(Place("d", "PDF", WordMlStart + "<w:body><w:p><w:r><w:pict><v:group coordsize='100,50'>"
                + "<v:rect style='position:absolute;left:0;top:0;width:100;height:50' fillcolor='red' stroked='f'/></v:group></w:pict></w:r>"
                + "<w:r><w:t>Text</w:t></w:r></w:p><w:p><w:r><w:t>Second</w:t></w:r></w:p></w:body></w:wordDocument>", "group.xml"));
            Assert.Contains("(Text)Tj", page);
            Assert.Contains("(Second)Tj", page);
        }

        // Two lists on one w:listDef: the level override of list 2 (letters in brackets) numbers
        // list 2 only; list 1 keeps the definition's level ("1.").
        [Fact]
        public void WordMlListLevelOverrideStaysWithItsList()
        {
            string item = "<w:p><w:pPr><w:listPr><w:ilvl w:val='0'/><w:ilfo w:val='{0}'/></w:listPr></w:pPr><w:r><w:t>{1}</w:t></w:r></w:p>";
            string page = SaveAsPdf(Place("d", "PDF", WordMlStart + "<w:lists><w:listDef w:listDefId='0'><w:lvl w:ilvl='0'><w:start w:val='1'/>"
                + "<w:lvlText w:val='%1.'/><w:pPr><w:ind w:left='720' w:hanging='360'/></w:pPr></w:lvl></w:listDef><w:list w:ilfo='1'><w:ilst w:val='0'/></w:list>"
                + "<w:list w:ilfo='2'><w:ilst w:val='0'/><w:lvlOverride w:ilvl='0'><w:lvl w:ilvl='0'><w:start w:val='1'/><w:nfc w:val='4'/><w:lvlText w:val='(%1)'/>"
                + "<w:pPr><w:ind w:left='2880' w:hanging='360'/></w:pPr></w:lvl></w:lvlOverride></w:list></w:lists><w:body>"
                + string.Format(item, 2, "Over") + string.Format(item, 1, "Plain") + "</w:body></w:wordDocument>", "lists.xml"));
            Assert.Contains("(\\(a\\))Tj", page);
            Assert.Contains("(1.)Tj", page);
        }

        // A PAGEREF field whose bookmark ends the instruction (no switch after it) is read; the
        // rest of the document is laid out.
        [Fact]
        public void WordMlPageRefWithoutSwitchIsRead()
        {
            string page = SaveAsPdf(Place("d", "PDF", WordMlStart + "<w:body><w:p><w:r><w:fldChar w:fldCharType='begin'/></w:r>"
                + "<w:r><w:instrText>PAGEREF _Toc123</w:instrText></w:r><w:r><w:fldChar w:fldCharType='separate'/></w:r><w:r><w:t>5</w:t></w:r>"
                + "<w:r><w:fldChar w:fldCharType='end'/></w:r></w:p><w:p><w:r><w:t>After</w:t></w:r></w:p></w:body></w:wordDocument>", "pageref.xml"));
            Assert.Contains("(After)Tj", page);
        }
    }
}
