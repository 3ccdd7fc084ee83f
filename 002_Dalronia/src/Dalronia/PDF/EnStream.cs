/*
 * Encrypts written data chunk by chunk through one reused buffer, so the caller's buffer is never
 * changed. The transform field also marks whether the stream is open or disposed.
 */
using System;
using System.IO;

namespace Dalronia.Pdf
{
	/// <summary>
	/// Write-only stream that RC4-encrypts every byte with one object's key before it reaches the
	/// stream below (Rc4Cipher.CreateStream). Closing it closes the stream below.
	/// </summary>
	internal class EnStream : Stream
	{
		private readonly Stream stream;
		private Rc4Transform transform;
		/// <summary>
		/// Example: a 2500-byte write goes out as 1024, 1024 and 452 bytes, each transformed into
		/// this buffer first.
		/// </summary>
		private byte[] block = new byte[1024];

		public EnStream(Stream stream, byte[] key)
		{
			this.stream = stream;
			transform = new Rc4Transform(key);
		}

		public override bool CanRead
		{
			get { return false; }
		}

		public override bool CanSeek
		{
			get { return false; }
		}

		public override bool CanWrite
		{
			// Becomes false after Dispose, which sets the transform to null.
			get { return transform != null; }
		}

		public override long Length
		{
			get { throw new NotSupportedException(); }
		}

		public override long Position
		{
			get { throw new NotSupportedException(); }
			set { throw new NotSupportedException(); }
		}

		public override void Write(byte[] buffer, int offset, int count)
		{
			if (transform == null)
				throw new ObjectDisposedException("EnStream");

			// A count of zero writes nothing and leaves the stream below untouched.
			while (count > 0)
			{
				int length = Math.Min(count, block.Length);
				transform.TransformBlock(buffer, offset, length, block, 0);
				stream.Write(block, 0, length);
				offset += length;
				count -= length;
			}
		}

		public override void Flush()
		{
			stream.Flush();
		}

		public override int Read(byte[] buffer, int offset, int count)
		{
			throw new NotSupportedException();
		}

		public override long Seek(long offset, SeekOrigin origin)
		{
			throw new NotSupportedException();
		}

		public override void SetLength(long value)
		{
			throw new NotSupportedException();
		}

		protected override void Dispose(bool disposing)
		{
			// Setting the transform to null makes a second Dispose do nothing and makes later
			// Write calls throw ObjectDisposedException.
			if (disposing && transform != null)
			{
				transform.Dispose();
				transform = null;
				stream.Close();
			}
			base.Dispose(disposing);
		}
	}
}
