/*
 * Collects written bytes in a fixed-size array and hands the array to Flushing subscribers
 * whenever it fills, then once more on dispose with modified set to true. Only writing is
 * supported; reads, seeks and length changes throw. Length and Position report the total bytes
 * ever written, not how full the array is.
 */
using System.Runtime.CompilerServices;
using System;
using System.IO;

namespace Dalronia {
	internal class BufferedCallbackStream : Stream
	{
		/// <summary>
		/// length is passed by ref, so whatever value the handler leaves in it becomes the fill
		/// level for the writes that follow.
		/// </summary>
		public delegate void FlushHandler(byte[] buffer, ref int length, bool modified, object token);

		private byte[] buffer;

		private int length;

		private int position;

		internal object callbackState;

		private FlushHandler dm;

		public BufferedCallbackStream(int size) {
			buffer = new byte[size];
		}

		public event FlushHandler Flushing {
			[MethodImpl(MethodImplOptions.Synchronized)]
			add {
				dm += value;
			}

			[MethodImpl(MethodImplOptions.Synchronized)]
			remove {
				dm -= value;
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (dm != null) {
				dm(buffer, ref length, true, callbackState);
				buffer = null;
				dm = null;
			}

			base.Dispose(disposing);
		}

		public override void Flush()
		{
			if (dm != null) {
				// Only a full array is handed over; a partial one waits for more writes or for
				// Dispose.
				if (length == buffer.Length) {
					dm(buffer, ref length, false, callbackState);
				}
			}
			else {
				throw new InvalidOperationException();
			}
		}

		public override long Seek(long offset, SeekOrigin origin)
		{
			throw new InvalidOperationException();
		}

		public override void SetLength(long value)
		{
			throw new InvalidOperationException();
		}

		public override int Read(byte[] bytes, int offset, int count)
		{
			throw new InvalidOperationException();
		}

		public override void WriteByte(byte value)
		{
			if (length == buffer.Length) {
				Flush();
			}

			buffer[length++] = value;
			position++;
		}

		public override void Write(byte[] bytes, int offset, int count)
		{
			// The total is advanced up front. With a 4-byte array holding 3 bytes, writing 6
			// copies 1 and flushes; if the handler sets length to 0, it then copies 4, flushes,
			// and copies the last 1.
			position += count;
			while (count > 0) {
				int n4 = System.Math.Min(count, buffer.Length - length);
				Buffer.BlockCopy(bytes, offset, buffer, length, n4);
				offset += n4;
				length += n4;
				count -= n4;
				if (length == buffer.Length) {
					Flush();
				}
			}
		}

		public override bool CanRead { get { return false; } }

		public override bool CanSeek { get { return false; } }

		public override bool CanWrite { get { return true; } }

		public override long Length { get { return position; } }

		public override long Position {
			get {
				return position;
			}

			// Setting Position to its current value does nothing, and any other value throws.
			set {
				if (position != value) {
					throw new InvalidOperationException();
				}
			}
		}
	}
}
