/*
 * Collects image data as single bits, bytes or hex-coded colours in a fixed byte array and passes
 * each full array to an encoder picked by encoding, or straight into a memory stream. The first
 * Flush creates that stream and the encoder. Bits are packed from the highest bit down, so
 * FlushBits is needed to store a final partial byte. GetOutputStream, called after all writes,
 * flushes and rewinds the result, which CreateStreamObject wraps as a PDF stream. With the
 * presetStream constructor that stream is returned unchanged.
 */
using System;
using System.IO;
using System.Drawing;
using System.Drawing.Imaging;
using Dalronia.Pdf;
using Dalronia.Filters;

namespace Dalronia.Drawing.Document.PDF
{
    internal class ImageStreamWriter
    {
        /// <summary>
        /// Picks the encoder in Flush and the Filter entry in CreateStreamObject.
        /// </summary>
        private PdfLineCap encoding;
        /// <summary>
        /// Stays null until the first Flush, and stays null after it for any encoding other than
        /// the three handled there.
        /// </summary>
        private EncoderBaseStream encoder;
        private MemoryStream outputStream;
        private Bitmap bitmap;
        private MemoryStream presetStream;
        /// <summary>
        /// Marks the bit position in value that the next WriteBit sets; 128 means no bits are
        /// pending.
        /// </summary>
        private byte bitMask;
        private byte value;
        private byte[] buffer;
        private int bufferLength;
        private int bufferSize;
        private static byte[] HexDigits = new byte[16]
        {
      (byte) 48,
      (byte) 49,
      (byte) 50,
      (byte) 51,
      (byte) 52,
      (byte) 53,
      (byte) 54,
      (byte) 55,
      (byte) 56,
      (byte) 57,
      (byte) 65,
      (byte) 66,
      (byte) 67,
      (byte) 68,
      (byte) 69,
      (byte) 70
        };
        public ImageStreamWriter(PdfLineCap encoding, Bitmap bitmap, int bufferSize)
        {
            this.encoding = encoding;
            this.bitmap = bitmap;
            // Requested size is capped at three bytes per pixel but kept at least 100, e.g. a
            // 10x10 bitmap asking for 4096 gets 300, and a 2x2 bitmap gets 100.
            this.bufferSize = Math.Max(Math.Min(bufferSize, bitmap.Width * bitmap.Height * 3), 100);
            this.buffer = new byte[this.bufferSize];
            this.bitMask = (byte)128;
        }
        public ImageStreamWriter(PdfLineCap encoding, Bitmap bitmap, MemoryStream presetStream)
        {
            this.presetStream = presetStream;
            this.encoding = encoding;
            this.bitmap = bitmap;
        }
        public void Flush()
        {
            // The stream and encoder are made on first use, so the encoder sees every buffer in
            // order.
            if (this.outputStream == null)
            {
                this.outputStream = new MemoryStream();
                switch (this.encoding)
                {
                    case PdfLineCap.DctDecode:
                        this.encoder = (EncoderBaseStream)new DctEncoder((Stream)this.outputStream, (PdfDictionary)null);
                        break;
                    case PdfLineCap.FlateDecode:
                        this.encoder = (EncoderBaseStream)new FlateEncodeStream((Stream)this.outputStream, (PdfDictionary)null);
                        break;
                    case PdfLineCap.CcittFaxDecode:
                        CcittFaxParams faxParams = new CcittFaxParams();
                        faxParams.BlackIs1 = true;
                        faxParams.Rows = this.bitmap.Height;
                        faxParams.Columns = this.bitmap.Width;
                        faxParams.K = 0;
                        faxParams.EncodedByteAlign = false;
                        this.encoder = (EncoderBaseStream)new CcittFaxEncoder((Stream)this.outputStream, faxParams);
                        break;
                }
            }
            // Encodings without an encoder write raw bytes.
            if (this.encoder == null)
                this.outputStream.Write(this.buffer, 0, this.bufferLength);
            else
                this.encoder.Write(this.buffer, 0, this.bufferLength);
            this.bufferLength = 0;
        }
        public void WriteBit(bool bit)
        {
            // Checked before the bit is added, so the buffer has room when this bit completes a
            // byte.
            if (this.bufferLength == this.bufferSize)
                this.Flush();
            if (bit)
                this.value |= this.bitMask;
            // After eight bits the mask shifts to zero and the byte is stored, e.g. bits 1,0,1
            // then five zeros store 0xA0.
            if ((int)(this.bitMask >>= 1) != 0)
                return;
            this.bitMask = (byte)128;
            byte[] target = this.buffer;
            int position;
            int next = (position = this.bufferLength) + 1;
            this.bufferLength = next;
            int index = position;
            int current = (int)this.value;
            target[index] = (byte)current;
            this.value = (byte)0;
        }
        public void WritePixel(int pixel, PixelFormat format)
        {
            switch (format)
            {
                case PixelFormat.Format1bppIndexed:
                    // Any non-zero pixel becomes a set bit.
                    this.WriteBit(pixel != 0);
                    break;
                case PixelFormat.Format4bppIndexed:
                    // The four low bits go out highest first, e.g. pixel 5 writes 0,1,0,1.
                    this.WriteBit((pixel & 8) != 0);
                    this.WriteBit((pixel & 4) != 0);
                    this.WriteBit((pixel & 2) != 0);
                    this.WriteBit((pixel & 1) != 0);
                    break;
                default:
                    // The cast keeps only the low eight bits of pixel.
                    this.WriteByte((byte)pixel);
                    break;
            }
        }
        public void WriteByte(byte data)
        {
            if (this.bufferLength == this.bufferSize)
                this.Flush();
            byte[] target = this.buffer;
            int position;
            int next = (position = this.bufferLength) + 1;
            this.bufferLength = next;
            int index = position;
            int current = (int)data;
            target[index] = (byte)current;
        }
        public void FlushBits()
        {
            // A partial byte is padded with zero bits and stored, so each row starts on a byte
            // boundary whatever the encoding.
            if ((int)this.bitMask == 128)
                return;
            // Unset low bits stay zero, e.g. one set bit followed by FlushBits stores 0x80.
            this.bitMask = (byte)128;
            byte[] target = this.buffer;
            int position;
            int next = (position = this.bufferLength) + 1;
            this.bufferLength = next;
            int index = position;
            int current = (int)this.value;
            target[index] = (byte)current;
            this.value = (byte)0;
        }
        public void WriteHexByte(byte data)
        {
            // The high nibble's digit is written first, e.g. 0x3C uses table entries 3 then 12.
            this.WriteByte(ImageStreamWriter.HexDigits[(int)data >> 4]);
            this.WriteByte(ImageStreamWriter.HexDigits[(int)data & 15]);
        }
        public void WriteColor(Color color)
        {
            this.WriteHexByte(color.R);
            this.WriteHexByte(color.G);
            this.WriteHexByte(color.B);
            // Each colour takes seven bytes: six digits for R, G and B, then byte 32.
            this.WriteByte((byte)32);
        }
        public MemoryStream GetOutputStream()
        {
            // A preset stream is returned as it is, without flushing or rewinding.
            if (this.presetStream != null)
                return this.presetStream;
            this.Flush();
            // The encoder is flushed after the buffer so data it still holds reaches outputStream.
            if (this.encoder != null)
                this.encoder.Flush();
            // Rewinding lets the caller read from the start.
            this.outputStream.Position = 0L;
            return this.outputStream;
        }
        public PdfIndirectObject CreateStreamObject(Dalronia.Pdf.Document document, PdfDictionary dictionary)
        {
            // A null dictionary gets a new one, so entries can always be added.
            if (dictionary == null)
                dictionary = PdfFactory.CreateDictionary();
            // The Filter name matches the encoder created in Flush; other encodings get no Filter
            // entry.
            switch (this.encoding)
            {
                case PdfLineCap.DctDecode:
                    dictionary["Filter"] = (PdfObject)PdfFactory.CreateName("DCTDecode");
                    break;
                case PdfLineCap.CcittFaxDecode:
                    dictionary["Filter"] = (PdfObject)PdfFactory.CreateName("CCITTFaxDecode");
                    PdfDictionary decodeParams = PdfFactory.CreateDictionary();
                    decodeParams["K"] = (PdfObject)PdfFactory.CreateInteger(-1L);
                    decodeParams["Columns"] = (PdfObject)PdfFactory.CreateInteger((long)this.bitmap.Width);
                    decodeParams["Rows"] = (PdfObject)PdfFactory.CreateInteger((long)this.bitmap.Height);
                    dictionary["DecodeParms"] = (PdfObject)decodeParams;
                    break;
                case PdfLineCap.FlateDecode:
                    dictionary["Filter"] = (PdfObject)PdfFactory.CreateName("FlateDecode");
                    break;
            }
            // The stream length is read only after the final flush, so it covers all encoded
            // bytes.
            MemoryStream stream = this.GetOutputStream();
            return document.IndirectObjects.Add((PdfDirectObject)PdfFactory.CreateStream((Stream)stream, 0L, stream.Length, dictionary, false));
        }
    }

}
