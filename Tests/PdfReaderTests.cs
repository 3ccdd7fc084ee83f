/*
 * Exercises the PDF reader on files made three ways: written by the object library, assembled byte
 * by byte as a PDF 1.5 file with an object stream and a predicted cross-reference stream, and
 * damaged by shifting every offset. A last test places a written PDF into PdfDocumentWriter's
 * output and reads the result back. Every test ends with PdfFactory.Load on a fresh MemoryStream
 * and checks pages, boxes, decoded content and catalog entries. Text, Row and Write are byte
 * helpers, and Settings supplies the configuration the writer reads.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;
using Dalronia.Core;
using Dalronia.Pdf;
using Dalronia.Drawing.Document;
using Dalronia.Drawing.Document.Faces;
using Dalronia.Drawing.Document.PDF;
using Dalronia.Drawing.Fonts;
using Rectangle2 = Dalronia.Core.Rectangle2;
using Xunit;

namespace Dalronia.Tests
{
    using PdfDocumentWriter = Dalronia.Drawing.Document.PDF.PdfDocumentWriter;
    using Document = Dalronia.Pdf.Document;
    // The PDF reader (PdfFactory.Load, which the PDF input format calls): a file is read back into
    // the object model, its page tree flattened into the document's pages.
    public class PdfReaderTests
    {
        // The settings root the PDF writer reads (Xml2PdfOptions' font and pdf-output sections).
        private class Settings : ConfigNode
        {
            private readonly FontConfig fonts = new FontConfig();
            private readonly PdfExportOptions pdf = new PdfExportOptions(new Dalronia.Drawing.Images.ImageSettings());

            /// <summary>
            /// Only the two names the writer asks for resolve; any other child name gives null.
            /// </summary>
            public override ConfigNode GetChild(string name)
            {
                return name == "font" ? fonts : name == "pdf-output" ? (ConfigNode)pdf : null;
            }

            /// <summary>
            /// Nothing is loaded or saved; both sections keep the defaults they were constructed
            /// with.
            /// </summary>
            protected override void Load(ConfigElement element) { }

            protected override void Save(ConfigElement element) { }
        }

        /// <summary>
        /// ISO-8859-1 maps each byte to one character, so decoded stream bytes, binary ones
        /// included, compare as text unchanged.
        /// </summary>
        private static string Text(Stream stream)
        {
            return new StreamReader(stream, Encoding.GetEncoding("ISO-8859-1")).ReadToEnd();
        }

        // A document written by the object library (classic cross-reference table) reads back with
        // its pages, boxes, content, info and named destinations.
        [Fact]
        public void WrittenDocumentReadsBackWithItsPages()
        {
            Document written = PdfFactory.CreateDocument("", DocumentOpenMode.Create);
            Page first = written.Writer.Add();
            first.Dictionary["MediaBox"] = PdfFactory.CreateArray(false, new int[] { 0, 0, 595, 842 });
            PdfDictionary flate = PdfFactory.CreateDictionary();
            flate["Filter"] = PdfFactory.CreateName("FlateDecode");
            first.Dictionary["Contents"] = written.IndirectObjects.Add(
                PdfFactory.CreateStream(new MemoryStream(Encoding.ASCII.GetBytes("0 0 m 72 72 l S")), flate, true));
            Page second = written.Writer.Add();
            second.Dictionary["MediaBox"] = PdfFactory.CreateArray(false, new int[] { 0, 0, 612, 792 });
            second.Dictionary["CropBox"] = PdfFactory.CreateArray(false, new int[] { 10, 20, 600, 900 });
            PdfDictionary dests = PdfFactory.CreateDictionary();
            PdfArray target = PdfFactory.CreateArray();
            // The destination's first element is the second page's own indirect object, which the
            // reader must map back to page index 1.
            target.Add(second.Dictionary.HoldingObject);
            target.Add(PdfFactory.CreateName("Fit"));
            dests["intro"] = target;
            written.Catalog["Dests"] = dests;
            // Parentheses delimit a PDF literal string, so this title checks that they survive
            // writing and reading.
            written.Info["Title"] = PdfFactory.CreateString("Read (back)");
            written.EmbedFile("notes.txt", new MemoryStream(Encoding.ASCII.GetBytes("attached")), "");
            MemoryStream file = new MemoryStream();
            written.Write(file, "%PDF-1.4");

            Document read = PdfFactory.Load(new MemoryStream(file.ToArray()));

            Assert.Equal("%PDF-1.4", read.Version);
            Assert.Equal(2, read.Writer.Count);
            Assert.Equal(842, read.Writer[0].MediaBox.Top);
            Assert.Equal("0 0 m 72 72 l S", Text(read.Writer[0].Contents.GetStream(0).GetDecodedStream()));
            Assert.Equal(1, read.Writer[1].Index);
            // BoundingBox follows the CropBox: its left is 10, taken from the CropBox, but its top
            // is 792, not 900, because the CropBox reaches above the 792-high MediaBox and is cut
            // to it.
            Assert.Equal(10, read.Writer[1].BoundingBox.Left);
            Assert.Equal(792, read.Writer[1].BoundingBox.Top);
            Assert.Equal("Read (back)", ((PdfString)read.Info["Title", true]).Value);
            List<string> names = new List<string>();
            foreach (DictionaryEntry entry in read.Pages.Destinations)
            {
                names.Add(((PdfName)entry.Key).Value);
                // Looking a page up by its indirect object must give the second page, the one the
                // destination array named.
                Page page = read.Writer[(PdfIndirectObject)((PdfArray)entry.Value)[0, false]];
                Assert.Equal(1, page.Index);
            }
            Assert.Equal(new[] { "intro" }, names);
            DictionaryEntry attached = (DictionaryEntry)Assert.Single(read.Pages.EmbeddedFiles);
            Assert.Equal("notes.txt", ((PdfString)attached.Key).Value);
            // The embedded file's value is resolved to its stream and decoded back to the attached
            // text.
            Assert.Equal("attached", Text(((PdfStream)((PdfObject)attached.Value).Direct).GetDecodedStream()));
        }

        // A PDF 1.5 file: the objects stand in an object stream, the cross-reference stream is
        // Flate-encoded with the PNG Up predictor; the page inherits MediaBox and Resources from
        // its Pages node, and its content is ASCIIHex-encoded.
        [Fact]
        public void CompressedCrossReferenceFileReadsThroughObjectStreams()
        {
            MemoryStream file = new MemoryStream();
            List<long> offsets = new List<long>();
            Write(file, "%PDF-1.5\n");
            // Objects 1, 2 and 3 in the order the header lists them: the catalog, the Pages node
            // carrying MediaBox and Resources, and a page that has neither.
            string objects = "<</Type/Catalog/Pages 2 0 R>> <</Type/Pages/Kids[3 0 R]/Count 1/MediaBox[0 0 200 100]"
                + "/Resources<</ProcSet[/PDF]>>>> <</Type/Page/Parent 2 0 R/Contents 4 0 R>>";
            // Pairs of object number and offset counted from /First. The catalog plus its trailing
            // space is 30 characters, so object 2 starts at 30. The header itself is 15
            // characters, which becomes /First.
            string header = "1 0 2 30 3 116 ";
            offsets.Add(file.Position);
            // The hex pairs 30 20 30 20 72 decode to "0 0 r", and the closing > ends the data; ten
            // digits plus the > give Length 11.
            Write(file, "4 0 obj\n<</Filter/ASCIIHexDecode/Length 11>>stream\n3020302072>\nendstream\nendobj\n");
            // offsets records where objects 4, 5 and then 6 start; the cross-reference rows for
            // them are built from these positions.
            offsets.Add(file.Position);
            Write(file, "5 0 obj\n<</Type/ObjStm/N 3/First " + header.Length + "/Length " + (header.Length + objects.Length)
                + ">>stream\n" + header + objects + "\nendstream\nendobj\n");
            offsets.Add(file.Position);
            // With /W[1 2 1] each row is a type byte, a two-byte field and a one-byte field. Row 0
            // is the free-list head with generation 255, rows 1 to 3 put objects 1 to 3 at indexes
            // 0, 1 and 2 of object stream 5, and rows 4 to 6 give objects 4 to 6 their byte
            // offsets.
            byte[][] rows = {
                new byte[] { 0, 0, 0, 255 }, new byte[] { 2, 0, 5, 0 }, new byte[] { 2, 0, 5, 1 }, new byte[] { 2, 0, 5, 2 },
                Row(offsets[0]), Row(offsets[1]), Row(offsets[2]) };
            // PNG Up prediction (Predictor 12, Columns 4) writes each row as filter byte 2
            // followed by each byte minus the byte above it, with zeros above the first row. For
            // example, row 2, 0, 5, 1 under 2, 0, 5, 0 is written as 2, 0, 0, 0, 1.
            MemoryStream predicted = new MemoryStream();
            byte[] previous = new byte[4];
            foreach (byte[] row in rows)
            {
                predicted.WriteByte(2);
                for (int i = 0; i < 4; i++)
                    predicted.WriteByte((byte)(row[i] - previous[i]));
                // Differences are taken against the raw previous row, not against the differences
                // already written.
                previous = row;
            }
            MemoryStream zlib = new MemoryStream();
            // DeflateStream writes raw Deflate data, so the zlib header bytes that FlateDecode
            // expects are put in front by hand.
            zlib.WriteByte(0x78);
            zlib.WriteByte(0x9C);
            // leaveOpen true keeps zlib usable after the DeflateStream is disposed and has flushed
            // its data.
            using (DeflateStream deflate = new DeflateStream(zlib, CompressionMode.Compress, true))
                deflate.Write(predicted.ToArray(), 0, (int)predicted.Length);
            Write(file, "6 0 obj\n<</Type/XRef/Size 7/W[1 2 1]/Root 1 0 R/Filter/FlateDecode/DecodeParms<</Columns 4/Predictor 12>>/Length "
                + zlib.Length + ">>stream\n");
            file.Write(zlib.ToArray(), 0, (int)zlib.Length);
            // startxref points at object 6, the cross-reference stream, where the reader begins.
            Write(file, "\nendstream\nendobj\nstartxref\n" + offsets[2] + "\n%%EOF\n");

            Document read = PdfFactory.Load(new MemoryStream(file.ToArray()));

            Assert.Equal(1, read.Writer.Count);
            Page page = read.Writer[0];
            // MediaBox and Resources exist only on the Pages node, so these values show they were
            // inherited.
            Assert.Equal(200, page.MediaBox.Right);
            Assert.Equal(100, page.BoundingBox.Top);
            Assert.Equal("PDF", ((PdfName)((PdfArray)page.Resources.Dictionary["ProcSet", true])[0]).Value);
            Assert.Equal("0 0 r", Text(page.Contents.GetStream(0).GetDecodedStream()));
        }

        // A file whose offsets are all wrong (bytes were put in after the header) is read by a
        // scan for its objects.
        [Fact]
        public void FileWithShiftedOffsetsIsReadByItsObjects()
        {
            Document written = PdfFactory.CreateDocument("", DocumentOpenMode.Create);
            written.Writer.Add().Dictionary["MediaBox"] = PdfFactory.CreateArray(false, new int[] { 0, 0, 100, 50 });
            MemoryStream file = new MemoryStream();
            written.Write(file, "%PDF-1.4");
            string text = Encoding.GetEncoding("ISO-8859-1").GetString(file.ToArray());
            // Inserting a line after the header pushes every later object forward, so each offset
            // in the table is off by the inserted length. Going through ISO-8859-1 keeps each byte
            // as one character, so binary content survives the string round trip.
            text = text.Insert(text.IndexOf('\n') + 1, "% a comment line that moves every object\n");

            Document read = PdfFactory.Load(new MemoryStream(Encoding.GetEncoding("ISO-8859-1").GetBytes(text)));

            Assert.Equal(1, read.Writer.Count);
            // 50 is the MediaBox top written above, found despite the wrong offsets.
            Assert.Equal(50, read.Writer[0].MediaBox.Top);
        }

        // The PDF input format: a PDF source placed into the PDF output gives one output page per
        // source page, sized to its MediaBox, that draws the source page as a form XObject; the
        // source's named destinations are output destinations on the same pages.
        [Fact]
        public void PdfSourceIsPlacedIntoThePdfOutput()
        {
            Document written = PdfFactory.CreateDocument("", DocumentOpenMode.Create);
            Page first = written.Writer.Add();
            first.Dictionary["MediaBox"] = PdfFactory.CreateArray(false, new int[] { 0, 0, 300, 400 });
            // The content stream has no filter, so the form's decoded stream can be matched
            // against this operator text.
            first.Dictionary["Contents"] = written.IndirectObjects.Add(PdfFactory.CreateStream(new MemoryStream(Encoding.ASCII.GetBytes("0 0 m 72 72 l S"))));
            // The second page gets no MediaBox or Contents of its own.
            Page second = written.Writer.Add();
            ((PdfDictionary)written.Catalog["Pages", true])["Resources"] = PdfFactory.CreateDictionary();
            PdfDictionary dests = PdfFactory.CreateDictionary();
            dests["intro"] = PdfFactory.CreateArray(false, new object[] { second.Dictionary.HoldingObject, PdfFactory.CreateName("Fit") });
            written.Catalog["Dests"] = dests;
            // A fixed name in the temp folder, which each run overwrites.
            string path = Path.Combine(Path.GetTempPath(), "placed-source.pdf");
            using (FileStream source = File.Create(path))
                written.Write(source, "%PDF-1.4");

            PdfDocumentWriter writer = new PdfDocumentWriter(new ProgressTracker(), new Settings(), new DocumentMerger());
            // Place must hand back a PdfDocument for a PDF source.
            Assert.IsType<PdfDocument>(writer.Place(new Dalronia.Core.Source.FileSource(path, null), new PageWriter(writer, new Rectangle2(0, 0, 600, 800))));
            MemoryStream output = new MemoryStream();
            writer.Save(output, null, null, false);
            Document read = PdfFactory.Load(new MemoryStream(output.ToArray()));

            // One output page per source page, so two.
            Assert.Equal(2, read.Writer.Count);
            // The first output page's width of 300 comes from the source MediaBox, not from the
            // 600-wide PageWriter rectangle.
            Assert.Equal(300, read.Writer[0].MediaBox.Right);
            PdfDictionary forms = (PdfDictionary)read.Writer[0].Resources.Dictionary["XObject", true];
            // The first page's resources hold exactly one XObject; its stream, resolved and
            // decoded, carries the source page's operators.
            PdfStream form = (PdfStream)((PdfObject)((DictionaryEntry)Assert.Single(forms)).Value).Direct;
            Assert.Contains("0 0 m 72 72 l S", Text(form.GetDecodedStream()));
            DictionaryEntry intro = (DictionaryEntry)Assert.Single(read.Pages.Destinations);
            // The destination carried into the output still names the second page.
            Assert.Equal(1, read.Writer[(PdfIndirectObject)((PdfArray)intro.Value)[0, false]].Index);
        }

        /// <summary>
        /// Builds a type-1 row: type 1, the offset as two big-endian bytes, then generation 0. Only
        /// offsets below 65536 fit; for example, offset 300 gives 1, 1, 44, 0.
        /// </summary>
        private static byte[] Row(long offset)
        {
            return new byte[] { 1, (byte)(offset >> 8), (byte)offset, 0 };
        }

        /// <summary>
        /// Writes the text as ASCII bytes, one byte per character, so stream positions match
        /// character counts.
        /// </summary>
        private static void Write(Stream file, string text)
        {
            byte[] bytes = Encoding.ASCII.GetBytes(text);
            file.Write(bytes, 0, bytes.Length);
        }
    }
}
