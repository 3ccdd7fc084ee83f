//System
using System;
using System.IO;

namespace Dalronia.Core
{
    /// <summary>
    /// Read-only memory stream over a byte buffer.
    /// </summary>
    internal class StreamBuffer : Stream
    {
        /// <summary>
        /// Read-only stream over a region of a byte array.
        /// </summary>
        private byte[] array;
        private long arrayLength;
        private long arrayOffset;
        private long positionInArray;
        /// <summary>
        /// Create a memory stream as a region of byte array.
        /// </summary>
        /// <param name="buffer">Byte byffer.</param>
        /// <param name="offset">Index of first stream byte in the buffer.</param>
        /// <param name="count">Length of stream.</param>
        /// <param name="safeCopy">Whether to use buffer "as is" or create its copy.</param>
        public StreamBuffer(byte[] buffer, long offset, long count, bool safeCopy)
        {
            //check if the provided buffer should be copied
            if(safeCopy)
                this.array = (byte[])buffer.Clone();
            else
                this.array = buffer;
            //set the field values
            this.arrayOffset = offset;
            // Offset and count are kept as given. With safeCopy, the whole buffer is cloned, not
            // just the region.
            this.arrayLength = count;
            this.positionInArray = 0;
        }

        /// <summary>
        /// Create a memeory stream from a region of source stream.
        /// </summary>
        /// <param name="form">Source stream.</param>
        /// <param name="offset">Index of first stream byte in the buffer.</param>
        /// <param name="count">Length of stream.</param>
        public StreamBuffer(Stream form, long offset, long count)
        {
            // The region is copied, so later changes to the source don't show through.
            this.CopyStream(form, offset, count);
        }

        /// <summary>
        /// Create a memeory stream a stream (e.g., HttpWebResponse).
        /// </summary>
        /// <param name="form">Source stream.</param>
        public StreamBuffer(Stream form)
        {
            // Seekable sources are copied whole from offset 0, whatever their current position.
            if(form.CanSeek && form.Length != -1) //read until eof, consider that we know how to read 2GB like stream until it is the end
                this.CopyStream(form, 0, form.Length);
            else
            { //we need a buffered read here
                MemoryStream mstream = new MemoryStream();
                // Other sources are read in 64 KB blocks until Read returns 0.
                int READ_BUFFER = 65536; //block size, may be we should take the machine mem size into the consideration
                int readBytes = 0;
                byte[] buffer = new byte[READ_BUFFER];
                do
                {
                    readBytes = form.Read(buffer, 0, READ_BUFFER);
                    mstream.Write(buffer, 0, readBytes);
                } while (readBytes > 0); //data is read it is ok and we need another read attempt
                this.array = new byte[mstream.Length];
                mstream.Position = 0;
                mstream.Read(array, 0, (int)array.Length);
                  
                this.arrayLength = array.Length;
                this.positionInArray = 0;
            }
        }

        private void CopyStream(Stream form, long offset, long count)
        {
            //these checks are necessary because of subsequent code

            //start should be within stream's bounds
            if (offset < 0 || offset > form.Length)
                throw new ArgumentOutOfRangeException("offset", offset, "Starting offset is out of range");
            //count parameter must less than the rest of the stream
            if (count < 0 || offset + count > form.Length)
                throw new ArgumentOutOfRangeException("count", count, "Starting offset is out of range");

            //seek the position
            form.Position = offset;

            //allocate data
            this.array = new byte[count];
            //read in at once
            if (form.Read(array, 0, (int)count) != count)
                throw new IOException("Unexpected end of source stream");

            // The copy begins at the region start, so the offset into the array is zero.
            this.arrayOffset = 0;
            this.arrayLength = count;
            this.positionInArray = 0;
        }

        public byte[] Data
        {
            get
            {
                // Returns the backing array itself. With the byte-array constructor it covers the
                // whole buffer, not only the region.
                return array;
            }
        }

        #region Stream properties implementation
        /// <summary>
        /// Is it possible to read from the stream?
        /// </summary>
        public override bool CanRead
        {
            get { return true; }
        }
        /// <summary>
        /// Can a client write to the stream?
        /// </summary>
        public override bool CanWrite
        {
            get { return false; }
        }
        /// <summary>
        /// Can a client modify position ot the stream?
        /// </summary>
        public override bool CanSeek
        {
            get { return true; }
        }
        /// <summary>
        /// Length of virtual stream.
        /// </summary>
        public override long Length
        {
            get { return arrayLength; }
        }
        /// <summary>
        /// Position within virtual stream.
        /// </summary>
        public override long Position
        {
            get
            {
                return positionInArray;
            }
            set
            {
                if (value < 0 || value > this.arrayLength)
                    throw new ArgumentOutOfRangeException("value", value, "Position out of range");
                positionInArray = value;
            }
        }
        #endregion

        #region Stream methods implementation
        /// <summary>
        /// Close stream and discard the buffer.
        /// </summary>
        public override void Close()
        {
            // After Close, Read, Seek and Flush throw ObjectDisposedException. Length and Position
            // still answer.
            array = null; //deallocate if referenced
        }
        /// <summary>
        /// Forcibly flush data from internal buffers to the target device.
        /// </summary>
        public override void Flush()
        {
            if (array == null)
                throw new ObjectDisposedException("this", "The stream is already closed");
        }
        /// <summary>
        /// Move the virtual cursor
        /// </summary>
        /// <param name="offset">New position.</param>
        /// <param name="origin">From what position.</param>
        public override long Seek(long offset, SeekOrigin origin)
        {
            if (array == null)
                throw new ObjectDisposedException("this", "The stream is already closed");
            switch (origin)
            {
                case SeekOrigin.Begin:
                    if (offset < 0 || offset > this.arrayLength)
                        throw new ArgumentOutOfRangeException("offset", offset, "Seek offset out of range");
                    this.positionInArray = offset;
                    break;
                case SeekOrigin.Current:
                    if (offset + this.positionInArray < 0 || offset + this.positionInArray > this.arrayLength)
                        throw new ArgumentOutOfRangeException("offset", offset, "Seek offset out of range");
                    this.positionInArray += offset;
                    break;
                case SeekOrigin.End:
                    // An End offset must be zero or negative. Example: length 10 with offset -3
                    // gives position 7.
                    if (offset > 0 || -offset > this.arrayLength)
                        throw new ArgumentOutOfRangeException("offset", offset, "Seek offset out of range");
                    this.positionInArray = this.arrayLength + offset;
                    break;
                default:
                    throw new ArgumentOutOfRangeException("org", origin, "Invalid seek origin");
            }
            return this.positionInArray;
        }
        /// <summary>
        /// Read data from the stream.
        /// </summary>
        /// <param name="buffer">Destination buffer.</param>
        /// <param name="offset">First target byte in the destination buffer.</param>
        /// <param name="count">Required number of bytes.</param>
        /// <returns>Number of bytes actually read.</returns>
        public override int Read(byte[] buffer, int offset, int count)
        {
            // count is clamped to the bytes left, so Read returns 0 at the end.
            if (array == null)
                throw new ObjectDisposedException("this", "The stream is already closed");
            //calculate the number of bytes we can really read
            int readBytes = (int)(count < (arrayLength-positionInArray) ? count : (arrayLength-positionInArray));
            
            for (int i = 0; i < readBytes; ++i)
                buffer[offset + i] = array[arrayOffset + (positionInArray + i)];
            positionInArray += readBytes;
            return readBytes;
        }

        /// <summary>
        /// Write data to the stream.
        /// </summary>
        /// <param name="buffer">Buffer containing the data to write.</param>
        /// <param name="offset">First memory byte location.</param>
        /// <param name="count">Number of bytes to write.</param>
        public override void Write(byte[] buffer, int offset, int count)
        {
            throw new NotSupportedException("WRITING is not supported on MemoryStream");
        }
        /// <summary>
        /// Change the virtual length of the stream.
        /// </summary>
        /// <param name="value">New stream length in bytes.</param>
        public override void SetLength (long value)
        {
            throw new NotSupportedException("SetLength() is not supported on MemoryStream");
        }
        #endregion
    }
}
