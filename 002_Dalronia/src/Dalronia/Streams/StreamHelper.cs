/*
 * Static stream helpers: one reads an exact number of bytes, and the other copies one stream into
 * another through a buffer the caller supplies.
 */
namespace Dalronia.Streams {
    using System;
    using System.IO;

    public sealed class StreamHelper
    {
        /// <summary>
        /// Fills the whole buffer.
        /// </summary>
        public static void ReadFully(Stream stream, byte[] buffer)
        {
            ReadFully(stream, buffer, 0, buffer.Length);
        }

        /// <summary>
        /// Calls Read until count bytes have arrived, because one Read may return fewer. If the
        /// stream ends first it throws EndOfStreamException and leaves the buffer partly filled.
        /// offset may equal buffer.Length when count is 0.
        /// </summary>
        public static void ReadFully(Stream stream, byte[] buffer, int offset, int count)
        {
            if (stream == null)
            {
                throw new ArgumentNullException("stream");
            }
            if (buffer == null)
            {
                throw new ArgumentNullException("buffer");
            }
            if ((offset < 0) || (offset > buffer.Length))
            {
                throw new ArgumentOutOfRangeException("offset");
            }
            if ((count < 0) || ((offset + count) > buffer.Length))
            {
                throw new ArgumentOutOfRangeException("count");
            }
            while (count > 0)
            {
                int num = stream.Read(buffer, offset, count);
                if (num <= 0)
                {
                    throw new EndOfStreamException();
                }
                offset += num;
                count -= num;
            }
        }

        /// <summary>
        /// Copies from source's current position until Read returns 0, then flushes destination;
        /// neither stream is rewound or closed. Buffers shorter than 128 bytes are rejected.
        /// </summary>
        public static void Copy(Stream source, Stream destination, byte[] buffer)
        {
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }
            if (destination == null)
            {
                throw new ArgumentNullException("destination");
            }
            if (buffer == null)
            {
                throw new ArgumentNullException("buffer");
            }
            if (buffer.Length < 0x80)
            {
                throw new ArgumentException("Buffer is too small", "buffer");
            }
            bool flag = true;
            while (flag)
            {
                int num = source.Read(buffer, 0, buffer.Length);
                if (num > 0)
                {
                    destination.Write(buffer, 0, num);
                }
                else
                {
                    destination.Flush();
                    flag = false;
                }
            }
        }

        /// <summary>
        /// The constructor is private, so the class is used only through its static methods.
        /// </summary>
        private StreamHelper()
        {
        }
    }
}
