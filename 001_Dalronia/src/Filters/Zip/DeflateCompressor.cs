namespace Dalronia.Filters.Zip
{
	using System;
	using System.IO;
	using System.IO.Compression;

	/// <summary>
	/// Deflate in the push style: input is handed over with SetInput and the compressed bytes are
	/// taken out with Deflate, which gives 0 when none are ready. Without noHeader the data has
	/// the zlib frame (header and Adler-32), as PDF's FlateDecode wants; with it, raw deflate.
	/// Flush makes what was handed over so far available; Finish ends the data.
	/// </summary>
	internal class DeflateCompressor
	{
		public const int DefaultCompression = -1;

		private MemoryStream compressed = new MemoryStream();
		private DeflateStream deflate;
		private bool zlib;
		private uint adler = 1;
		private long readPosition;
		private long totalIn;

		/// <summary>
		/// System.IO.Compression chooses the compression itself; the level is not used.
		/// </summary>
		public DeflateCompressor(int level, bool noHeader)
		{
			zlib = !noHeader;
			if (zlib)
			{
				// CMF 0x78: deflate with a 32K window; FLG 0x9C: default level, check bits.
				compressed.WriteByte(0x78);
				compressed.WriteByte(0x9C);
			}
			deflate = new DeflateStream(compressed, CompressionMode.Compress, true);
		}

		public long TotalIn
		{
			get { return totalIn; }
		}

		public void SetInput(byte[] buffer, int offset, int count)
		{
			if (deflate == null)
				throw new InvalidOperationException("The deflater is finished.");
			deflate.Write(buffer, offset, count);
			totalIn += count;
			if (zlib)
			{
				uint a = adler & 0xFFFF, b = adler >> 16;
				for (int i = offset; i < offset + count; i++)
				{
					a = (a + buffer[i]) % 65521;
					b = (b + a) % 65521;
				}
				adler = (b << 16) | a;
			}
		}

		public void Flush()
		{
			if (deflate != null)
				deflate.Flush();
		}

		public void Finish()
		{
			if (deflate != null)
			{
				deflate.Close();
				deflate = null;
				if (zlib)
				{
					compressed.WriteByte((byte)(adler >> 24));
					compressed.WriteByte((byte)(adler >> 16));
					compressed.WriteByte((byte)(adler >> 8));
					compressed.WriteByte((byte)adler);
				}
			}
		}

		public int Deflate(byte[] buffer, int offset, int count)
		{
			long ready = compressed.Length - readPosition;
			int length = (int)Math.Min(ready, count);
			if (length <= 0)
				return 0;
			long end = compressed.Position;
			compressed.Position = readPosition;
			length = compressed.Read(buffer, offset, length);
			readPosition += length;
			compressed.Position = end;
			return length;
		}
	}

	/// <summary>
	/// Raw inflate in the push style: the compressed data is handed over with SetInput while
	/// NeedsInput is true; the first Inflate starts decoding what was handed over.
	/// </summary>
	internal class Inflater
	{
		private MemoryStream input = new MemoryStream();
		private DeflateStream inflate;
		private long totalOut;

		public Inflater(bool noHeader)
		{
			if (!noHeader)
				throw new NotSupportedException("Only raw deflate data is read.");
		}

		/// <summary>
		/// True until decoding has started.
		/// </summary>
		public bool NeedsInput
		{
			get { return inflate == null; }
		}

		public long TotalOut
		{
			get { return totalOut; }
		}

		public void SetInput(byte[] buffer, int offset, int count)
		{
			if (inflate != null)
				throw new InvalidOperationException("Decoding has started.");
			input.Write(buffer, offset, count);
		}

		public int Inflate(byte[] buffer, int offset, int count)
		{
			if (inflate == null)
			{
				input.Position = 0;
				inflate = new DeflateStream(input, CompressionMode.Decompress);
			}
			int length = inflate.Read(buffer, offset, count);
			totalOut += length;
			return length;
		}
	}
}
