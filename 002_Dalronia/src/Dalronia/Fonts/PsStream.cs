/*
 * Presents a read-only, seekable byte stream that is also a font object of type Stream. Each
 * constructor picks the inner stream: a section of another stream handed to SubStream, the low
 * bytes of a string's characters in a MemoryStream, or a given stream used directly. Reads, seeks
 * and Position go straight to that inner stream, and ToString turns its whole content back into
 * one character per byte.
 */
using System;
using System.IO;
using Dalronia.IO;

namespace Dalronia.Fonts
{
    internal class PsStream : Stream, IFontObject
    {
        private Stream _stream;

        public PsStream(Stream s, int start, int length)
        {
            _stream = new Dalronia.Core.SubStream(s, start, length);
        }

        public PsStream(string s)
        {
            // Each character becomes its low 8 bits, so only characters up to 255 survive the
            // round trip through ToString.
            char[] cc = s.ToCharArray();
            int count = cc.Length;
            byte[] buffer = new byte[count];
            for (int i = 0; i < count; i++)
                buffer[i] = (byte)cc[i];

            _stream = new MemoryStream(buffer);
        }

        public PsStream(Stream s)
        {
            _stream = s;
        }

        public PdfObjectType Type
        {
            get { return PdfObjectType.Stream; }
        }

        public IFontObject Clone()
        {
            // The clone wraps the same inner stream, so reading or seeking one moves the other's
            // position too.
            return new PsStream(_stream);
        }

        public override bool CanRead
        {
            get { return true; }
        }

        public override bool CanWrite
        {
            get { return false; }
        }

        /// <summary>
        /// Reports seekable without asking the inner stream, whose Position setter must then
        /// support it.
        /// </summary>
        public override bool CanSeek
        {
            get { return true; }
        }

        public override long Position
        {
            get
            {
                return _stream.Position;
            }
            set
            {
                _stream.Position = value;
            }
        }

        public override long Length
        {
            get
            {
                return _stream.Length;
            }
        }

        public override long Seek(long offset, System.IO.SeekOrigin origin)
        {
            switch (origin)
            {
                case SeekOrigin.Begin:
                    _stream.Position = offset;
                    break;

                case SeekOrigin.Current:
                    _stream.Position += offset;
                    break;

                case SeekOrigin.End:
                    // End-relative offsets are added to Length, so an offset of -4 on a 100-byte
                    // stream puts Position at 96.
                    _stream.Position = this.Length + offset;
                    break;
            }

            return _stream.Position;
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            return _stream.Read(buffer, offset, count);
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            throw new NotSupportedException("WRITING is not supported on SubStreams");
        }

        public override void Flush()
        {
        }

        public override void SetLength(long value)
        {
            throw new NotSupportedException("SetLength() is not supported on SubStreams");
        }

        public override string ToString()
        {
            // Reads from position 0 and puts Position back afterwards, so calling ToString does
            // not disturb an ongoing read.
            int memoryLen = (int)_stream.Length;
            byte[] memoryBytes = new byte[memoryLen];
            long currentPosition = _stream.Position;

            _stream.Position = 0;
            _stream.Read(memoryBytes, 0, memoryLen); //-- Fill our array.
            _stream.Position = currentPosition;

            char[] chars = new char[memoryLen];
            for (int i = 0; i < memoryLen; i++)
                chars[i] = (char)memoryBytes[i];
            return new string(chars);
        }

        /// <summary>
        /// Exposes the inner stream itself, so its position is shared with this wrapper.
        /// </summary>
        public Stream BaseStream
        {
            get
            {
                return _stream;
            }
        }

        public bool BooleanValue
        {
            get
            {
                throw new Exception("Stream has no boolean value!");
            }
        }

    }

}
