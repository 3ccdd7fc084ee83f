/*
 * Gathers written bytes into a fixed-size buffer and hands that buffer to ChunkFlush subscribers
 * each time it fills, then once more with isFinal true when disposed. The stream never lowers its
 * own fill count. Subscribers receive it by reference, and further bytes fit only after a
 * subscriber lowers it, for example to zero. Reading and seeking are not supported.
 */
using System;
using System.Linq;

namespace Dalronia {
    public class ChunkedWriteStream : System.IO.Stream
	{
        public delegate void ChunkFlushHandler(byte[] buffer, ref int count, bool isFinal, object state);

		public event ChunkFlushHandler ChunkFlush = null;

		private byte[] chunkBuffer;
		private int chunkLength;
		/// <summary>
		/// Counts every byte written over the stream's whole life and is reported as Length and
		/// Position. Flushes do not change it.
		/// </summary>
		private int totalLength;
		/// <summary>
		/// Passed unchanged to every ChunkFlush call.
		/// </summary>
		internal object state;

		public ChunkedWriteStream(int bufferSize)
		{
			chunkBuffer = new byte[bufferSize];
		}

        /// <summary>
        /// Hands over whatever remains, even a partly filled or empty buffer, with isFinal true.
        /// Clearing the event afterwards makes a second Dispose skip the handler.
        /// </summary>
        protected override void Dispose(bool disposing)
		{
			if (ChunkFlush != null)
			{
				ChunkFlush(chunkBuffer, ref chunkLength, true, state);
				chunkBuffer = null;
				ChunkFlush = null;
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Only a full buffer is handed over, so partial data waits for Dispose. Calling this with
		/// no subscriber throws InvalidOperationException.
		/// </summary>
		public override void Flush()
		{
			if (ChunkFlush != null)
			{
				if (chunkLength == chunkBuffer.Length)
				{
					ChunkFlush(chunkBuffer, ref chunkLength, false, state);
				}
			}
			else
			{
				throw new System.InvalidOperationException();
			}
		}

		public override long Seek(long offset, System.IO.SeekOrigin origin)
		{
			throw new System.NotSupportedException();
		}

		public override void SetLength(long value)
		{
			throw new System.NotSupportedException();
		}

		public override int Read(byte[] buffer, int offset, int count)
		{
			throw new System.NotSupportedException();
		}

		public override void WriteByte(byte value)
		{
			// Flushes before storing, so a full buffer is handed over only when another byte
			// arrives or on Dispose.
			if (chunkLength == chunkBuffer.Length)
			{
				Flush();
			}
			chunkBuffer[chunkLength++] = value;
			totalLength++;
		}

		public override void Write(byte[] buffer, int offset, int count)
		{
			while (count > 0)
			{
				// Copies as much as fits in the free space and flushes once the buffer is full, so
				// a write larger than the buffer goes out in several chunks.
				int chunk = System.Math.Min(count, chunkBuffer.Length - chunkLength);
				System.Buffer.BlockCopy(buffer, offset, chunkBuffer, chunkLength,
				  chunk);
				offset += chunk;
				chunkLength += chunk;
				count -= chunk;
				totalLength += chunk;
				if (chunkLength == chunkBuffer.Length)
				{
					Flush();
				}
			}
		}

		public override bool CanRead { get { return false; } }

		public override bool CanSeek { get { return false; } }

		public override bool CanWrite { get { return true; } }

		public override long Length { get { return totalLength; } }

		public override long Position
		{
			get { return totalLength; }
			// Position can only be set to its current value, since the stream cannot seek.
			set { if (totalLength != value) throw new System.NotSupportedException(); }
		}
	}
}
