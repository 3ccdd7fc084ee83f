using System.IO;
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
    }
}
