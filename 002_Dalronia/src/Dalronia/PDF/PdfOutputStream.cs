using System;
using System.IO;

namespace Dalronia.Pdf
{
	/// <summary>
	/// The PDF writer's output. Without a signer it writes through to the target and counts the
	/// position. With one it keeps the file in memory, passes every byte to the signer's hash
	/// until the signature's /Contents slot is reached (EndHashing), and on Close lets the signer fill
	/// the slot (FillSignatureContents seeks back into this stream) before the file goes to the
	/// target. The target stays open.
	/// </summary>
	internal class PdfOutputStream : Stream
	{
		private readonly Stream target;
		private readonly PdfSigner signer;
		private readonly Stream data;
		private bool hashing;
		private bool signed;
		private bool closed;
		private long position;

		public PdfOutputStream(Stream target, int bufferSize, PdfSigner signer)
		{
			this.target = target;
			this.signer = signer;
			if (signer != null)
			{
				data = new MemoryStream();
				hashing = true;
			}
			else
			{
				data = new BufferedStream(target, bufferSize);
			}
		}

		/// <summary>Ends the hashed part: the signature's /Contents slot starts here.</summary>
		public void EndHashing()
		{
			hashing = false;
			signed = true;
		}

		public override bool CanRead
		{
			get { return signer != null; }
		}

		public override bool CanSeek
		{
			get { return signer != null; }
		}

		public override bool CanWrite
		{
			get { return !closed; }
		}

		public override long Length
		{
			get { return signer != null ? data.Length : position; }
		}

		public override long Position
		{
			get { return signer != null ? data.Position : position; }
			set { Seek(value, SeekOrigin.Begin); }
		}

		public override void Write(byte[] buffer, int offset, int count)
		{
			if (closed)
				throw new ObjectDisposedException("PdfOutputStream");
			if (hashing)
				signer.HashBytes(buffer, offset, count);
			data.Write(buffer, offset, count);
			position += count;
		}

		public override int Read(byte[] buffer, int offset, int count)
		{
			if (signer == null)
				throw new NotSupportedException();
			return data.Read(buffer, offset, count);
		}

		public override long Seek(long offset, SeekOrigin origin)
		{
			if (signer == null)
				throw new NotSupportedException();
			return data.Seek(offset, origin);
		}

		public override void SetLength(long value)
		{
			throw new NotSupportedException();
		}

		public override void Flush()
		{
			data.Flush();
		}

		public override void Close()
		{
			if (closed)
				return;
			if (signer != null)
			{
				if (signed)
					signer.FillSignatureContents(this);
				data.Seek(0, SeekOrigin.Begin);
				data.CopyTo(target);
			}
			else
			{
				data.Flush();
			}
			target.Flush();
			closed = true;
			base.Close();
		}
	}
}
