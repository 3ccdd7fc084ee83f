namespace Dalronia.Core.Modes
{
	using System;
	using System.IO;
	using System.IO.Compression;

	/// <summary>
	/// Raw deflate (no zlib header) in the push style: input is handed over with SetInput and the
	/// compressed bytes are taken out with Deflate, which gives 0 when none are ready. Finish ends
	/// the data, so the last bytes can be taken out.
	/// </summary>
	internal class DeflateCompressor
	{
		public const int DefaultCompression = -1;

		private MemoryStream compressed = new MemoryStream();
		private DeflateStream deflate;
		private long readPosition;
		private long totalIn;

		/// <summary>
		/// The level is the one System.IO.Compression uses; only raw deflate (noHeader true) is
		/// made.
		/// </summary>
		public DeflateCompressor(int level, bool noHeader)
		{
			if (!noHeader)
				throw new NotSupportedException("Only raw deflate data is written.");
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
		}

		public void Finish()
		{
			if (deflate != null)
			{
				deflate.Close();
				deflate = null;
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
