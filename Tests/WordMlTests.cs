using System.IO;
using System.Text;
using Dalronia.Core;
using Dalronia.Fonts.Callbacks;
using Dalronia.Publisher;
using Dalronia.Publisher.Xml.Alt;
using Xunit;

namespace Dalronia.Tests
{
    // The Word 2003 XML input format of the Workstation's engine: registered by PipelineConfigurator (bits 0x0008 | 0x0010)
    // over the WordprocessingML schema, a document laid out by the Word formatter, whose page the ALT writer records.
    public partial class WordMlTests
    {
        private const string Start = "<?xml version=\"1.0\"?><w:wordDocument xmlns:w=\"http://schemas.microsoft.com/office/word/2003/wordml\" "
            + "xmlns:wx=\"http://schemas.microsoft.com/office/word/2003/auxHint\"><w:body><wx:sect>";
        private const string End = "<w:sectPr><w:pgSz w:w=\"12240\" w:h=\"15840\"/><w:pgMar w:top=\"1440\" w:right=\"1440\" w:bottom=\"1440\" "
            + "w:left=\"1440\" w:header=\"720\" w:footer=\"720\" w:gutter=\"0\"/><w:cols w:space=\"720\"/></w:sectPr></wx:sect></w:body></w:wordDocument>";

        [Fact]
        public void WordMlParagraphsAreLaidOutOnTheirSectionsPage()
        {
            string page = Render("<w:p><w:pPr><w:jc w:val=\"center\"/></w:pPr><w:r><w:rPr><w:rFonts w:ascii=\"DejaVu Sans\"/><w:b/><w:sz w:val=\"28\"/></w:rPr>"
                + "<w:t>Hello</w:t></w:r></w:p><w:p><w:r><w:rPr><w:rFonts w:ascii=\"DejaVu Sans\"/></w:rPr><w:t>Second</w:t></w:r></w:p>", 1);
            // The section's w:pgSz (12240 x 15840 twips) is a Letter page.
            Assert.Contains("<page bbox=\"0 0 612 792\"", page);
            // w:sz 28 half-points is 14 pt; w:jc center puts the 35.5 pt wide word in the middle of the 468 pt between the
            // 1440-twip margins: 72 + (468 - 35.49) / 2. Its line begins at the top margin (792 - 72), the baseline one ascent
            // (14 x 0.928) below.
            Assert.Contains("<text transform=\"1 0 0 1 288.25732 707.00488\" unicodes=\"Hello\" glyphs=\"43;72;79:2;82\" font=\"{Font1}\" em=\"14\"", page);
            // The second paragraph starts at the left margin, on the line below the first one's (14 x 1.164 lower).
            Assert.Contains("<group clip-region=\"M -928,692.10906 L 1540,692.10906 L 1540,703.70312 L -928,703.70312 Z\">", page);
            Assert.Contains("<text transform=\"1 0 0 1 72 694.45803\" unicodes=\"Second\"", page);
        }

        [Fact]
        public void PageBreakInARunStartsANewPage()
        {
            string run = "<w:r><w:rPr><w:rFonts w:ascii=\"DejaVu Sans\"/></w:rPr>";
            string pages = Render("<w:p>" + run + "<w:t>Before</w:t></w:r><w:r><w:br w:type=\"page\"/></w:r>" + run + "<w:t>After</w:t></w:r></w:p>", 2);
            // The text after the break is the first line of page 2.
            Assert.Matches("<page [^>]*label=\"2\">\\s*<group>\\s*<group [^>]*>\\s*<text transform=\"1 0 0 1 72 [0-9.]+\" unicodes=\"After\"", pages);
        }

        [Fact]
        public void Word2003IndentAndLineSpacingAreRead()
        {
            string words = string.Concat(System.Linq.Enumerable.Repeat("wrapping words ", 20));
            string page = Render("<w:p><w:pPr><w:spacing w:line=\"480\" w:line-rule=\"auto\"/><w:ind w:first-line=\"720\"/></w:pPr>"
                + "<w:r><w:rPr><w:rFonts w:ascii=\"DejaVu Sans\"/></w:rPr><w:t>" + words + "</w:t></w:r></w:p>", 1);
            // w:first-line (720 twips) indents the first line only; w:line 480 with w:line-rule auto doubles the line pitch
            // (2 x 11.59).
            Assert.Contains("<text transform=\"1 0 0 1 108 710.7549\"", page);
            Assert.Contains("<text transform=\"1 0 0 1 72 687.56678\"", page);
        }

        internal static string Render(string body, int pages, string head = "")
        {
            string folder = Path.Combine(Path.GetTempPath(), "wordml-fonts-" + System.Diagnostics.Process.GetCurrentProcess().Id);
            Directory.CreateDirectory(folder);
            if (!File.Exists(Path.Combine(folder, "DejaVuSans.ttf")))
                File.Copy("/usr/share/fonts/truetype/dejavu/DejaVuSans.ttf", Path.Combine(folder, "DejaVuSans.ttf"));
            string path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".xml");
            File.WriteAllText(path, Start.Replace("<w:body>", head + "<w:body>") + body + End);
            Security.Load(null);
            APEngine engine = new APEngine(false);
            // All the input bits at once, as a licence with every format registers them: the schemas share one name table.
            PipelineConfigurator.Configure(engine, 0x0002 | 0x0004 | 0x0008 | 0x0010 | 0x1000 | 0x8000);
            engine.Processor.Pipeline.AddFolder(FontFolder.Create(folder, engine.Processor.InputOptions, engine.Processor.Pipeline));
            using (PublishDocument document = engine.CreateDocument(new PublisherSection()))
            {
                document.Append(engine.Load(path, TransformSourceKind.Office2003Xml));
                Assert.Equal(pages, document.PageCount);
                MemoryStream alt = new MemoryStream();
                new AltWriter(document.Document).Save(alt, new Log(), 72);
                return Encoding.UTF8.GetString(alt.ToArray());
            }
        }
    }
}
