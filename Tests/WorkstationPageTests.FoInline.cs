using System.IO;
using System.Linq;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using Dalronia.Core;
using Dalronia.Fonts.Callbacks;
using Dalronia.Publisher;
using Dalronia.Publisher.Xml.Alt;
using Xunit;

namespace Dalronia.Tests
{
    // XSL-FO inline properties: fonts on fo:inline and fo:wrapper, letter- and word-spacing, keep-with-previous's components.
    public partial class WorkstationPageTests
    {
        [Fact]
        public void InlineAndWrapperFontsApplyToTheirRuns()
        {
            string alt = FontsAlt("<fo:block font-family=\"DejaVu Sans\">A<fo:inline font-weight=\"bold\">B</fo:inline><fo:inline font-style=\"italic\">C</fo:inline>"
                + "<fo:inline font-size=\"20pt\">D</fo:inline><fo:wrapper font-weight=\"bold\" font-size=\"20pt\">E</fo:wrapper></fo:block>");
            // The block's run in the regular face at 10 pt; each inline or wrapper run in its own face (bold, oblique) or size.
            Assert.Contains("unicodes=\"A\" glyphs=\"36\" font=\"{Font1}\" em=\"10\"", alt);
            Assert.Contains("unicodes=\"B\" glyphs=\"37\" font=\"{Font2}\" em=\"10\"", alt);
            Assert.Contains("unicodes=\"C\" glyphs=\"38\" font=\"{Font3}\" em=\"10\"", alt);
            Assert.Contains("unicodes=\"D\" glyphs=\"39\" font=\"{Font1}\" em=\"20\"", alt);
            Assert.Contains("unicodes=\"E\" glyphs=\"40\" font=\"{Font2}\" em=\"20\"", alt);
        }

        [Fact]
        public void LetterAndWordSpacingWidenTheLine()
        {
            const string line = "AB CD<fo:inline color=\"red\">E</fo:inline></fo:block>";
            string alt = Alt(".fo", Fo("<fo:block font-family=\"DejaVu Sans\"><fo:block>" + line + "<fo:block letter-spacing=\"5pt\">" + line
                + "<fo:block word-spacing=\"20pt\">" + line + "</fo:block>"), TransformSourceKind.XslFo, 1);
            double[] x = Regex.Matches(alt, "1 0 0 1 ([0-9.]+) -[0-9.]+\" unicodes=\"E\"").Cast<Match>().Select(m => double.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture)).ToArray();
            // The red E follows the line: 5 pt letter spacing after each of A, B, space, C and D (half after a letter, half before the next;
            // the half before A drops at the line start) moves it on by 25 pt; 20 pt of word spacing added to the space by 20 pt.
            Assert.Equal(25, x[1] - x[0], 4);
            Assert.Equal(20, x[2] - x[0], 4);
        }

        [Fact]
        public void KeepWithPreviousWithinLineLeavesThePreviousBlock()
        {
            // 61 lines fill page 1 up to its last line, where Head falls; Body is kept with it.
            string lines = string.Concat(Enumerable.Range(0, 61).Select(i => "<fo:block>L" + i + "</fo:block>"));
            System.Func<string, string> page2 = keep => Alt(".fo", Fo("<fo:block font-family=\"DejaVu Sans\">" + lines
                + "<fo:block>Head</fo:block><fo:block " + keep + "=\"always\">Body</fo:block></fo:block>"), TransformSourceKind.XslFo, 2);
            const string top = "label=\"2\">\\s*<group>\\s*<text transform=\"1 0 0 1 56.69291 -65.97514\" unicodes=\"";
            // A keep within the page (or of every kind) takes Head to page 2; a keep within the line leaves it on page 1.
            Assert.Matches(top + "Head\"", page2("keep-with-previous"));
            Assert.Matches(top + "Head\"", page2("keep-with-previous.within-page"));
            Assert.Matches(top + "Body\"", page2("keep-with-previous.within-line"));
        }

        // The ALT of an FO page laid out with DejaVu Sans and its bold and oblique faces in the font folder.
        private static string FontsAlt(string blocks)
        {
            string path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".fo");
            File.WriteAllText(path, Fo(blocks));
            Security.Load(null);
            APEngine engine = new APEngine(false);
            PipelineConfigurator.Configure(engine, 0x0002 | 0x0004 | 0x0008);
            string folder = Path.Combine(Path.GetTempPath(), "inline-fonts-" + System.Diagnostics.Process.GetCurrentProcess().Id);
            Directory.CreateDirectory(folder);
            foreach (string face in new[] { "DejaVuSans.ttf", "DejaVuSans-Bold.ttf", "DejaVuSans-Oblique.ttf" })
                if (!File.Exists(Path.Combine(folder, face)))
                    File.Copy("/usr/share/fonts/truetype/dejavu/" + face, Path.Combine(folder, face));
            engine.Processor.Pipeline.AddFolder(FontFolder.Create(folder, engine.Processor.InputOptions, engine.Processor.Pipeline));
            using (PublishDocument document = engine.CreateDocument(new PublisherSection()))
            {
                document.Append(engine.Load(path, TransformSourceKind.XslFo));
                MemoryStream alt = new MemoryStream();
                new AltWriter(document.Document).Save(alt, new Log(), 72);
                return Encoding.UTF8.GetString(alt.ToArray());
            }
        }
    }
}
