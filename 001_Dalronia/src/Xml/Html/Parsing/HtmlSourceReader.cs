/*
 * Decodes a byte stream into characters one at a time for the HTML parser. The constructor reads
 * four bytes and lets EncodingDetector pick an encoding and a starting offset, falling back to
 * UTF-8 when none is found. ReadChar then decodes the remaining header bytes before reading
 * further bytes from the stream. Every other read method is built on ReadChar and treats the
 * character '\0' as end of input.
 */
using System;
using System.IO;
using System.Text;

namespace Dalronia.Xml.Html.Parsing
{
    #region -- HtmlSourceReader --
    internal class HtmlSourceReader : TextReader
    {
        #region -- Members --

        private Decoder decoder;
        private Stream stream;

        private byte[] header;
        private byte[] byteBuffer;

        private char[] charBuffer;
        private int headerPosition;
        /// <summary>
        /// Set when the last decode produced two characters, as for a surrogate pair; the next
        /// ReadChar returns charBuffer[1] without reading any bytes.
        /// </summary>
        private bool pending;
        #endregion

        public HtmlSourceReader(Stream stream)
        {
            if (stream == null)
            {
                throw new ArgumentNullException("stream");
            }
            this.stream = stream;

            header = new byte[4];

            // Inputs shorter than four bytes are rejected, so a three-byte document throws here.
            if (stream.Read(header, 0, 4) < 4)
            {
                throw new ArgumentException("Invalid stream.");
            }

            Encoding encoding = Dalronia.XML.EncodingDetector.Detect(header, true, out headerPosition);
            if (encoding == null)
            {
                decoder = Encoding.UTF8.GetDecoder();
            }
            else
            {
                decoder = encoding.GetDecoder();
            }

            charBuffer = new char[2];
            byteBuffer = new byte[1];
        }

        public char ReadChar()
        {
            if (pending)
            {
                pending = false;
                return charBuffer[1];
            }
            int count = 0;
            // Bytes go to the decoder one at a time, and the loop repeats while it emits nothing.
            // For UTF-8 "é" (C3 A9), the first byte yields 0 characters and the second yields 1.
            while (count == 0)
            {
                // headerPosition walks through the four header bytes first, starting at the offset
                // Detect returned; once it passes 3, all input comes from the stream.
                if (headerPosition > 3)
                {
                    int value = stream.ReadByte();
                    if (value == -1)
                    {
                        return '\0';
                    }
                    byteBuffer[0] = (byte)value;
                    count = decoder.GetChars(byteBuffer, 0, 1, charBuffer, 0);
                }
                else
                {
                    count = decoder.GetChars(header, headerPosition, 1, charBuffer, 0);
                    headerPosition++;
                }
            }
            pending = count > 1;
            return charBuffer[0];
        }

        public System.Text.Decoder Decoder
        {
            get { return decoder; }
            // A replacement decoder takes effect from the next byte decoded, including any header
            // bytes not yet consumed.
            set { decoder = value; }
        }

        #region -- Overrides --
        public override void Close()
        {
            Dispose(true);
        }

        protected override void Dispose(bool disposing)
        {
            try
            {
                // The stream is closed only when disposing. The null check in finally makes a
                // second Close or Dispose do nothing.
                if (disposing && stream != null)
                {
                    stream.Close();
                }
            }
            finally
            {
                if (stream != null)
                {
                    stream = null;
                    decoder = null;
                    byteBuffer = null;
                    header = null;
                    charBuffer = null;

                    base.Dispose(disposing);
                }
            }
        }

        public override int Peek()
        {
            throw new NotImplementedException("this method can't be invoked.");
        }

        public override int Read()
        {
            // At end of input this returns 0 rather than -1, because ReadChar signals the end with
            // '\0'.
            return (int)ReadChar();
        }

        public override int Read(char[] buffer, int index, int count)
        {
            if (stream == null)
            {
                throw new ObjectDisposedException("HTMLSourceReader");
            }

            int read = 0;
            // Fewer than count characters come back only when ReadChar yields '\0', whether at end
            // of input or as a decoded character.
            while (read < count)
            {
                char ch = ReadChar();
                if (ch == 0)
                {
                    break;
                }
                buffer[index + read] = ch;
                read++;
            }
            return read;
        }

        public override string ReadToEnd()
        {
            StringBuilder sb = new StringBuilder();
            char ch;

            while ((ch = ReadChar()) != 0)
            {
                sb.Append(ch);
            }
            return sb.ToString();
        }

        public override int ReadBlock(char[] buffer, int index, int count)
        {
            return Read(buffer, index, count);
        }

        public override string ReadLine()
        {
            StringBuilder sb = new StringBuilder();
            char ch;

            // Only '\n' ends a line, so a '\r' before it stays in the returned string. Null is
            // returned only when input ends with nothing read.
            while ((ch = ReadChar()) != 0)
            {
                if (ch == '\n')
                {
                    break;
                }
                sb.Append(ch);
            }
            if (ch == 0 && sb.Length == 0)
            {
                return null;
            }
            return sb.ToString();
        }
        #endregion
    }
    #endregion
}
