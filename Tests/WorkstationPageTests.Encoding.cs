using System.IO;
using System.Text.RegularExpressions;
using Dalronia.Core;
using Dalronia.Pdf;
using Dalronia.Publisher;
using Xunit;

namespace Dalronia.Tests
{
    public partial class WorkstationPageTests
    {
        [Fact]
        public void StandardFontTextIsWrittenInWinAnsiCodes()
        {
            MemoryStream pdf = new MemoryStream();
            using (PublishDocument document = Publish(".fo", Fo("<fo:block>’“”–—…€•éüЩ(\\</fo:block>"), TransformSourceKind.XslFo, false))
                new Dalronia.Pdf.PdfDocumentWriter(document.Document).Save(pdf, new Log(), 1);
            Dalronia.Pdf.Document read = PdfFactory.Load(new MemoryStream(pdf.ToArray()));
            string page = new StreamReader(read.Writer[0].Contents.GetStream(0).GetDecodedStream(), System.Text.Encoding.GetEncoding(28591)).ReadToEnd();
            // Helvetica with /WinAnsiEncoding: each character's code in that encoding, Щ (not in it) code 0, ( and \ escaped.
            Assert.Contains("(\x92\x93\x94\x96\x97\x85\x80\x95\xe9\xfc\0\\(\\\\) Tj", page);
        }

        [Fact]
        public void TrueTypeSimpleFontTextAndWidthsAreInWinAnsiCodes()
        {
            MemoryStream pdf = new MemoryStream();
            using (PublishDocument document = Publish(".fo", Fo("<fo:block font-family=\"DejaVu Sans\">’“”–—…€•éüЩ(\\</fo:block>"), TransformSourceKind.XslFo, true))
                new Dalronia.Pdf.PdfDocumentWriter(document.Document).Save(pdf, new Log(), 1);
            Dalronia.Pdf.Document read = PdfFactory.Load(new MemoryStream(pdf.ToArray()));
            string page = new StreamReader(read.Writer[0].Contents.GetStream(0).GetDecodedStream(), System.Text.Encoding.GetEncoding(28591)).ReadToEnd();
            // DejaVu Sans embedded with /WinAnsiEncoding: the same codes as the standard font, Щ (not in it) code 0.
            Assert.Contains("(\x92\x93\x94\x96\x97\x85\x80\x95\xe9\xfc\0\\(\\\\) Tj", page);
            // /Widths from code 32: Euro at 0x80, quoteright quotedblleft quotedblright bullet endash emdash at 0x92-0x97.
            string[] widths = Regex.Match(System.Text.Encoding.GetEncoding(28591).GetString(pdf.ToArray()), "/Widths \\[([^\\]]*)").Groups[1].Value.Split(' ');
            Assert.Equal("636", widths[0x80 - 32]);
            Assert.Equal("317 518 518 589 500 1000", string.Join(" ", widths, 0x92 - 32, 6));
        }
    }
}
