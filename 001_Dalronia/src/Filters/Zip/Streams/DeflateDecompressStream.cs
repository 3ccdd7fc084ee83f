/*
 * Turns a zlib stream into its inflated bytes: the constructor reads and checks the two header
 * bytes, and each Read then goes to a DeflateStream over the rest of the source. Close disposes
 * that DeflateStream but leaves the source open.
 */
namespace Dalronia.Filters.Zip.Streams
{
	using System;
	using System.IO;
	using System.IO.Compression;

	/// <summary>
	/// Reads the data of a zlib stream (PDF's FlateDecode): the two-byte header is skipped and the
	/// deflate data after it is inflated; the Adler-32 at the end is not checked.
	/// </summary>
	internal class DeflateDecompressStream : Stream
	{
		private Stream inflate;

		public DeflateDecompressStream(Stream source)
		{
			int cmf = source.ReadByte();
			int flg = source.ReadByte();
			// The low nibble of CMF must be 8 (deflate), and CMF*256+FLG must divide by 31. For
			// example, 0x78 0x9C gives 30876, which is 31*996.
			if (cmf < 0 || flg < 0 || (cmf & 0x0F) != 8 || ((cmf << 8) + flg) % 31 != 0)
				throw new InvalidDataException("The stream has no zlib header.");
			// FLG bit 0x20 (FDICT) means a preset dictionary id follows.
			if ((flg & 0x20) != 0)
				throw new NotSupportedException("zlib data with a preset dictionary.");
			inflate = new DeflateStream(source, CompressionMode.Decompress, true);
		}

		public override int Read(byte[] buffer, int offset, int count)
		{
			return inflate.Read(buffer, offset, count);
		}

		public override void Close()
		{
			if (inflate != null)
				inflate.Close();
			// After this, CanRead is false and a second Close does nothing.
			inflate = null;
			base.Close();
		}

		public override bool CanRead { get { return inflate != null; } }
		public override bool CanSeek { get { return false; } }
		public override bool CanWrite { get { return false; } }
		public override long Length { get { throw new NotSupportedException(); } }
		public override long Position { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
		public override void Flush() { }
		public override long Seek(long offset, SeekOrigin origin) { throw new NotSupportedException(); }
		public override void SetLength(long value) { throw new NotSupportedException(); }
		public override void Write(byte[] buffer, int offset, int count) { throw new NotSupportedException(); }
	}
}
