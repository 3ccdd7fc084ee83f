/*
 * Exposes a read-only, seekable window of length bytes starting at offset in another stream. It
 * keeps its own absolute position, so several windows can share one base stream. Each Read locks
 * the base stream, moves it to the window position and reads no further than the window end. It
 * then stores the new position and puts the base stream's own position back.
 */
namespace Dalronia.Core {
	using System;
	using System.IO;

	internal class SubStream : Stream {
		private Stream baseStream;

		private long position;

		private long start;
		private long end;

		public SubStream(Stream stream, long offset, long length) {
			start = offset;
			end = offset+ length;

			baseStream = stream;
			position = start;
		}

		public override bool CanRead {
			get {
				return true;
			}
		}

		public override bool CanWrite {
			get {
				return false;
			}
		}

		public override bool CanSeek {
			get {
				return true;
			}
		}

		public override long Position {
			get {
				return position - start;
			}
			set {
				// Seek goes through this setter, so any seek outside 0..Length throws.
				if (value < 0 || value > Length) {
					throw new ArgumentOutOfRangeException("value", value, "Position out of range");
				}

				position = start + value;
			}
		}

		public override long Length {
			get {
				return end - start;
			}
		}

		public override long Seek(long offset, SeekOrigin origin) {
			switch (origin) {
				case SeekOrigin.Begin:
					Position = offset;
					break;

				case SeekOrigin.Current:
					Position += offset;
					break;

				case SeekOrigin.End:
					Position = Length+offset;
					break;
			}

			return Position;
		}

		public override int Read(byte[] buffer, int offset, int count) {	
			int read;
			
			lock (baseStream) {
				long savedPosition = baseStream.Position;

				try {
					baseStream.Position = position;

					// Clamps the request to the bytes left in the window. Example: with offset 100
					// and length 50, a 100-byte request at relative position 40 becomes 10.
					if (count + position > end) {
						count = (int) (end - position);
						count = count > 0 ? count : 0;
					}

					if (count == 0) {
						read = 0;
					} else {
						read = baseStream.Read(buffer, offset, count);
					}
				}
				finally {
					position = baseStream.Position;
					baseStream.Position = savedPosition;
				}
			}

			return read;
		}

		public override void Write(byte[] buffer, int offset, int count) {
			throw new NotSupportedException("WRITING is not supported on SubStreams");
		}

		public override void Flush() {
		}

		public override void SetLength(long value) {
			throw new NotSupportedException("SetLength() is not supported on SubStreams");
		}
	}
}
