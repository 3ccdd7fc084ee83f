using System;
using System.IO;

namespace Dalronia.IO
{
	/// <summary>
	/// Represents a buffering stream.
	/// </summary>
	public class BufferingStream : Stream
	{
		/// <summary>
		/// Until StopBuffering, every byte read is kept in buffer, so the stream can seek back to
		/// any earlier position. Afterwards only that buffered prefix can be revisited.
		/// </summary>
		Stream baseStream;
		long bufferedLength;
		byte[] buffer;
		long position;
		bool isBuffering = true;

		/// <summary>
		/// Initializes a new instance of the <see cref="BufferingStream" /> class.
		/// </summary>
		/// <param name="baseStream">This instance wraps the original stream into a buffering one.</param>
		public BufferingStream(Stream baseStream)
		{
			this.baseStream = baseStream;
		}

		/// <summary>
		/// Grows the buffer to index + 1 bytes, reading only the missing tail from the base stream.
		/// E.g. with 4 bytes buffered and index 9, a 10-byte buffer gets 6 new bytes at offset 4.
		/// </summary>
		void EnsureBuffered(long index)
		{
			// Indexes already in the buffer need no read.
			if (index < bufferedLength)
                return;
            
            if (bufferedLength == 0)
            {
                buffer = new byte[index + 1];
                bufferedLength = ReadFully(buffer, 0, (int)(index + 1));
            }
            else
			{
				byte[] temp = new byte[index + 1];
				Array.Copy(buffer, 0, temp, 0, bufferedLength);
                bufferedLength += ReadFully(temp, (int)bufferedLength, (int)(index + 1 - bufferedLength));
				buffer = temp;
			}
		}

		int ReadFully(byte[] array, int offset, int count)
		{
			int total = 0, read;
			while (total < count && (read = baseStream.Read(array, offset + total, count - total)) > 0)
				total += read;
			return total;
		}

		/// <summary>
		/// Stops buffering.
		/// </summary>
		public void StopBuffering()
		{
			isBuffering = false;
		}

		/// <summary>
		/// Gets the base stream passed.
		/// </summary>
		public Stream BaseStream
		{
			get { return baseStream; }
		}
		/// <summary>
		/// Closes the buffering stream previously open.
		/// </summary>
		public override void Close()
		{
			// Closing this stream also closes the wrapped stream.
			baseStream.Close();
		}

		/// <summary>
		/// Performs reading from the original stream – byte by byte.
		/// </summary>
		/// <returns>Returns the next byte from the original stream or -1 if end of stream is reached.</returns>
		public override int ReadByte()
		{
			position++;
            if (isBuffering)
            {
                EnsureBuffered(position - 1);
                if (position - 1 >= bufferedLength)
                {
                    position--;
                    return -1;
                }
                return buffer[position - 1];
            }
            // After StopBuffering, bytes still in the buffer are served first, then reads go
            // straight to the base stream.
            if (position - 1 < bufferedLength)
				return buffer[position - 1];
			return baseStream.ReadByte();
		}

		#region unchanged
		/// <summary>
		/// Gets a bool value indicating whether read operations are supported.
		/// </summary>
		public override bool CanRead
		{
			get { return true; }
		}

		/// <summary>
		/// Gets a bool value indicatibng whether the stream supports seek operations.
		/// </summary>
		public override bool CanSeek
		{
            // Seeking is offered only while buffering.
            get { return isBuffering; }
		}

		/// <summary>
		/// Gets a value indicating whether write operations are supported.
		/// </summary>
		public override bool CanWrite
		{
			get { return false; }
		}
		/// <summary>
		/// Clears all buffers for this stream and causes any buffered data to be written to the underlying device.
		/// </summary>
		public override void Flush()
		{
			baseStream.Flush();
		}
		/// <summary>
		/// Gets the length in bytes of the stream.
		/// </summary>
		public override long Length
		{
			get { return baseStream.Length; }
		}

		/// <summary>
		/// Gets or sets the position within the current buffering stream.
		/// </summary>
		public override long Position
		{
            get
            {
                return position;
            }
			set
            {
                if (isBuffering)
                    EnsureBuffered(value);
                else if (value >= bufferedLength) throw new Exception("Buffering is stopped");
                position = value;
            }
		}

        /// <summary>
        /// Reads a number of bytes from the current stream and writes the data to a byte array.
        /// </summary>
        /// <param name="byteArray">An array of bytes. When this method returns, the buffer contains the specified byte array with the values between offset and (offset + count - 1) replaced by the bytes read from the current stream.</param>
        /// <param name="offset">The index of bytes array at which to begin writing used for reading from the current stream.</param>
        /// <param name="count">The maximum number of bytes to be read from the original stream.</param>
        public override int Read(byte[] byteArray, int offset, int count)
        {
            long last = position + count - 1;
            count = (int)(last - position + 1);

            if (isBuffering)
            {
                EnsureBuffered(last);
                count = (int)Math.Max(Math.Min(count, bufferedLength - position), 0);
                Array.Copy(buffer, position, byteArray, offset, count);
            }
            else
            {
                // The part still buffered is copied first and the rest is read from the base
                // stream. E.g. 10 bytes buffered, position 7, count 5: 3 from the buffer, 2 from
                // the base.
                int fromBuffer = (int)Math.Min(Math.Max(bufferedLength - position, 0), count);
                if (fromBuffer != 0)
                    Array.Copy(buffer, position, byteArray, offset, fromBuffer);
                int read = baseStream.Read(byteArray, offset + fromBuffer, count - fromBuffer);
                position += read + fromBuffer;
                return read + fromBuffer;

            }

            position += count;
            return count;
        }

		/// <summary>
		/// Sets the position within the current stream.
		/// </summary>
		/// <param name="offset">A byte offset relative to the origin parameter.</param>
		/// <param name="origin">A value indicating the reference point used to obatin the new position</param>
		/// <returns>The new position with the current stream.</returns>
		public override long Seek(long offset, SeekOrigin origin)
		{
			long basePosition = 0;
			SeekOrigin orgn = origin;
			switch (orgn)
			{
				case SeekOrigin.Current:
					basePosition = position;
					break;
				case SeekOrigin.End:
					basePosition = baseStream.Length;
					break;
			}
			// The target is clamped to the base stream's length; SeekOrigin.Begin counts from 0.
			return Position = Math.Min(basePosition + offset, baseStream.Length);
		}

		/// <summary>
		/// Is not currently supported.
		/// </summary>
		/// <param name="value">Ignored.</param>
		public override void SetLength(long value)
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// Is not supported.
		/// </summary>
		/// <param name="byteArray">Ignored.</param>
		/// <param name="offset">Ignored.</param>
		/// <param name="count">Ignored.</param>
		public override void Write(byte[] byteArray, int offset, int count)
		{
			throw new NotSupportedException();
		}
		#endregion
	}
}
