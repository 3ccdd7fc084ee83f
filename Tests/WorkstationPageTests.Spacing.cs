using System.IO;
using System.Text;
using Dalronia.Core;
using Dalronia.Pdf;
using Dalronia.Publisher;
using Xunit;

namespace Dalronia.Tests
{
    public partial class WorkstationPageTests
    {
        [Fact]
        public void LetterSpacingSpreadsTheLettersInThePdf()
        {
            MemoryStream pdf = new MemoryStream();
            using (PublishDocument document = Publish(".fo", Fo("<fo:block font-family=\"DejaVu Sans\"><fo:block letter-spacing=\"5pt\">ABCD</fo:block>"
                + "<fo:block word-spacing=\"20pt\">AB CD</fo:block><fo:block>A<fo:inline letter-spacing=\"5pt\">BC</fo:inline>D</fo:block></fo:block>"), TransformSourceKind.XslFo, true))
                new Dalronia.Pdf.PdfDocumentWriter(document.Document).Save(pdf, new Log(), 1);
            Dalronia.Pdf.Document read = PdfFactory.Load(new MemoryStream(pdf.ToArray()));
            string page = new StreamReader(read.Writer[0].Contents.GetStream(0).GetDecodedStream(), Encoding.ASCII).ReadToEnd();
            // 5 pt of character spacing after each letter; the 20 pt word spacing is added to the space's own width.
            Assert.Matches("5 Tc\\s+(/F0 10 Tf\\s+)?\\[\\(AB\\)17\\(CD\\)\\] TJ", page);
            Assert.Contains("20 Tw\n(AB ) Tj", page);
            // The inline's B and C spread, 2.5 pt (half the spacing) after A and before D: B 6.84 + 2.5 on from A, D 6.86 + 6.98 + 5 + 2.5 on from B.
            Assert.Contains("9.34082 0 Td\n5 Tc\n[(B)17(C)] TJ\n21.34277 0 Td\n0 Tc\n(D) Tj", page);
        }
    }
}
