using System;
using System.IO;
using Dalronia.Filters.Zip;

namespace Dalronia.Pdf
{
	using IStreamEncoder = Dalronia.PDF.IPdfEncoder;

	/// <summary>
	/// The /FlateDecode encoder of the PDF writer: stream bodies pass through zlib-framed deflate
	/// (DeflateCompressor). One shared instance serves every stream; each Encode wraps its own
	/// compressor.
	/// </summary>
	internal sealed class FlateEncoder : IStreamEncoder
	{
		public static readonly FlateEncoder Instance = new FlateEncoder();

		private FlateEncoder()
		{
		}

		public Stream Encode(Stream stream)
		{
			return new EncodingStream(stream);
		}

		public string Name
		{
			get { return "/FlateDecode"; }
		}

		/// <summary>Flate takes nothing from the writer.</summary>
		public void Attach(PdfWriter writer)
		{
		}

		public bool IsEnabled
		{
			get { return true; }
		}

		/// <summary>
		/// Write-only: compresses what is written and passes it on; closing ends the data (the
		/// Adler-32 trailer) and closes the stream below.
		/// </summary>
		private sealed class EncodingStream : Stream
		{
			private readonly Stream stream;
			private DeflateCompressor compressor = new DeflateCompressor(DeflateCompressor.DefaultCompression, false);
			private readonly byte[] block = new byte[16384];

			public EncodingStream(Stream stream)
			{
				this.stream = stream;
			}

			public override bool CanRead { get { return false; } }
			public override bool CanSeek { get { return false; } }
			public override bool CanWrite { get { return compressor != null; } }
			public override long Length { get { throw new NotSupportedException(); } }

			public override long Position
			{
				get { throw new NotSupportedException(); }
				set { throw new NotSupportedException(); }
			}

			public override void Write(byte[] buffer, int offset, int count)
			{
				if (compressor == null)
					throw new ObjectDisposedException("FlateEncoder");
				compressor.SetInput(buffer, offset, count);
				Drain();
			}

			public override void Flush()
			{
				stream.Flush();
			}

			private void Drain()
			{
				int length;
				while ((length = compressor.Deflate(block, 0, block.Length)) > 0)
					stream.Write(block, 0, length);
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
				if (disposing && compressor != null)
				{
					compressor.Finish();
					Drain();
					compressor = null;
					stream.Close();
				}
				base.Dispose(disposing);
			}
		}
	}
}
