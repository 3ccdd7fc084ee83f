/*
 * Compresses the bytes written to it with a DeflateCompressor and writes the compressed result to
 * the wrapped OutputStream. Write feeds the input in pieces of at most ChunkSize bytes and drains
 * all pending output after each piece. Finish is called only from Flush, so Flush must be called
 * once all data has been written, because Close does nothing.
 */
using System.IO;
using Dalronia.Filters.Zip;
using Dalronia.Pdf;
////
// Encodes a stream with the Flate filter.
////
namespace Dalronia.Filters
{
	/// <exclude />
	internal class FlateEncodeStream : EncoderBaseStream
	{
		private const int ChunkSize = 24576;
		private DeflateCompressor compressor;
		private byte[] outputBuffer;
		public FlateEncodeStream(Stream output, PdfDictionary decodeParms) : base(output)
		{
			this.outputBuffer = new byte[ChunkSize];
			this.compressor = new DeflateCompressor(2, false);
		}
		public override void Write(byte[] buffer, int offset, int count)
		{
			// Example: count 50000 gives pieces of 24576, 24576 and 848 bytes, each passed to
			// SetInput and drained before the next piece is set.
			for (int position = 0; count > position; position += ChunkSize)
			{
				int length = (count - position > ChunkSize) ? ChunkSize : (count - position);
				this.compressor.SetInput(buffer, offset + position, length);
				this.compressor.Flush();
				int written = this.compressor.Deflate(this.outputBuffer, 0, this.outputBuffer.Length);
				// Deflate is called repeatedly until it yields 0 bytes, because one piece can
				// produce more than outputBuffer holds.
				while (written > 0)
				{
					this.OutputStream.Write(this.outputBuffer, 0, written);
					written = this.compressor.Deflate(this.outputBuffer, 0, this.outputBuffer.Length);
				}
			}
		}
		public override void Flush()
		{
			// Ends the compressed data and drains what remains before the base stream is flushed.
			this.compressor.Finish();
			int written = this.compressor.Deflate(this.outputBuffer, 0, this.outputBuffer.Length);
			while (written > 0)
			{
				this.OutputStream.Write(this.outputBuffer, 0, written);
				written = this.compressor.Deflate(this.outputBuffer, 0, this.outputBuffer.Length);
			}
			base.Flush();
		}
		public override void Close()
		{
		}
		public override int Encode(byte[] buffer, int offset, int count)
		{
			return -1;
		}
	}
}
