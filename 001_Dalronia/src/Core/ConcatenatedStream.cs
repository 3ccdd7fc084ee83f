/*
 * Presents several source streams as one read-only, seekable stream whose bytes are theirs laid
 * end to end. The constructor sums the source lengths once into the total. The cursor is kept in
 * three linked fields: the global position, the index of the current source, and the global offset
 * where that source starts. The Position setter and Seek rebuild all three by walking the sources
 * from the first, and Read moves them forward, setting each source's own Position before reading
 * from it. Writing and resizing are refused.
 */
using System;
using System.IO;

namespace Dalronia.Core
{
    /// <summary>
    /// Stream array class.
    /// </summary>
    internal class ConcatenatedStream : Stream
    {
        /// <summary>
        /// Only the array is copied: the source streams themselves are still shared with the
        /// caller.
        /// </summary>
        private Stream[] streams;
        private long sumLength = -1;
        private long globalPos = -1;
        /// <summary>
        /// Index of the source holding globalPos; it equals streams.Length once the position
        /// reaches the end, which makes Read return 0.
        /// </summary>
        private long streamIndex = -1;
        /// <summary>
        /// Global offset of the current source's first byte, so globalPos - localPos is the offset
        /// inside that source.
        /// </summary>
        private long localPos = -1;
        public ConcatenatedStream(params Stream[] args)
        {
            //copy the argument so that nobody from outside can change it
            this.streams = (Stream[])args.Clone();
            this.sumLength = 0;
            for (int i = 0; i < this.streams.Length; i++)
                this.sumLength += this.streams[i].Length;
            this.localPos = 0;
            this.streamIndex = 0;
            this.globalPos = 0;
        }

        #region Properties
        public override bool CanRead
        {
            get { return true; }
        }

        public override bool CanWrite
        {
            get { return false; }
        }
        public override bool CanSeek
        {
            get { return true; }
        }

        public override long Position
        {
            get
            {
                return this.globalPos;
            }
            set
            {
                if (value < 0 || value > this.sumLength)
                    throw new ArgumentOutOfRangeException("value", value, "Position should be within stream bounds");
                //reset the fields
                this.streamIndex = 0;
                this.localPos = 0;
                //seek the stream to the specified position
                while (this.streamIndex < this.streams.Length && this.localPos + this.streams[streamIndex].Length <= value)
                {
                    this.localPos += this.streams[streamIndex].Length;
                    this.streamIndex++;
                }
                this.globalPos = value;
            }
        }
        /// <summary>
        /// Length of virtual stream array.
        /// </summary>
        public override long Length
        {
            get
            {
                return this.sumLength;
            }
        }
        #endregion

        public override long Seek(long offset, SeekOrigin origin)
        {

            // An origin outside these three cases leaves the position unchanged; a result out of
            // range is rejected by the Position setter.
            switch (origin)
            {
                case SeekOrigin.Begin:
                    Position = offset;
                    break;
                case SeekOrigin.Current:
                    Position = Position + offset;
                    break;
                case SeekOrigin.End:
                    Position = Length + offset;
                    break;
            }
            return Position;
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            int totalRead = 0;
            int bufferPos = offset;
            while ((totalRead < count) && (this.streamIndex < this.streams.Length))
            {
                // Bytes left in the current source, cut down on the next line to what the caller
                // still wants.
                int currentRead = (int)(this.streams[this.streamIndex].Length - (this.globalPos - this.localPos));
                if (totalRead + currentRead > count) currentRead = count - totalRead;
                this.streams[this.streamIndex].Position = this.globalPos - this.localPos;
                // A short read from a source is treated as an error rather than returned as a
                // partial result.
                if (this.streams[this.streamIndex].Read(buffer, bufferPos, currentRead) != currentRead)
                {
                    throw new IOException("Error reading from arrayed stream");
                }
                totalRead += currentRead;
                bufferPos += currentRead;
                this.globalPos += currentRead;
                // Moving on as soon as this source is used up keeps globalPos - localPos a valid
                // offset for the next pass.
                if (this.globalPos - this.localPos == this.streams[this.streamIndex].Length)
                {
                    this.localPos += this.streams[this.streamIndex].Length;
                    this.streamIndex++;
                }
            }
            return totalRead;
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            throw new NotSupportedException("WRITING is not supported on InpitStreamArray");
        }

        public override void Flush()
        {
        }

        public override void SetLength(long value)
        {
            throw new NotSupportedException("SetLength() is not supported on InpitStreamArray");
        }
    }
}
