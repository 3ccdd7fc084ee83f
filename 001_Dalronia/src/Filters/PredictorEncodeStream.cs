/*
 * Write-only stream that splits written data into rows, encodes each full row with a
 * PredictorEncoder and writes the result to the output stream. Bytes short of a full row wait in
 * inputBuffer across Write calls. Flush encodes that partial row and flushes the output stream.
 * Reading, seeking and SetLength throw.
 */
using System;
using System.IO;
namespace Dalronia.Filters {
	////
	// For Predictor encoding (i.e. deflate flate filter)
	////
	internal class PredictorEncodeStream : Stream {
		private const int BufferSize = 8192;
		private Stream outputStream;
		private PredictorEncoder encoder;
		private byte[] inputBuffer;
		private int inputLength;
		private byte[] outputBuffer;
		private int chunkLength;
		private int rowLength;
		public override bool CanRead
		{
			get
			{
				return false;
			}
		}
		public override bool CanSeek
		{
			get
			{
				return false;
			}
		}
		public override bool CanWrite
		{
			get
			{
				return true;
			}
		}
		public override long Length
		{
			get
			{
				return -1L;
			}
		}
		public override long Position
		{
			get
			{
				return -1L;
			}
			set
			{
				throw new Exception("Setting position is not supported on EncoderDataPredictor stream");
			}
		}
		public override void Flush()
		{
			// A partial row is encoded with its own length, so a PNG row written here is shorter
			// than rowLength; inputLength is reset so the next Write starts a new row.
			int written = this.inputLength != 0 ? this.encoder.Encode(this.outputBuffer, this.inputBuffer, this.inputLength) : 0;
			this.outputStream.Write(this.outputBuffer, 0, written);
			this.inputLength = 0;
			this.outputStream.Flush();
		}
		public override int Read(byte[] buffer, int offset, int count)
		{
			throw new Exception("Read is not supported on EncoderDataPredictor stream");
		}
		public override long Seek(long offset, SeekOrigin origin)
		{
			throw new Exception("Seek is not supported on EncoderDataPredictor stream");
		}
		public override void SetLength(long position)
		{
			throw new Exception("SetLength is not supported on EncoderDataPredictor stream");
		}
		public PredictorEncodeStream(Stream source, PredictorParameters parameters)
		{
			this.outputStream = source;
			switch (parameters.Predictor)
			{
			case PredictorType.None:
				this.encoder = new NullPredictorEncoder(parameters);
				break;
			case PredictorType.Tiff:
				this.encoder = new TiffPredictorEncoder(parameters);
				break;
			case PredictorType.PngNone:
				this.encoder = new PngPredictorEncoder(parameters);
				break;
			case PredictorType.PngOptimum:
				this.encoder = new PngPredictorEncoder(parameters);
				break;
			case PredictorType.PngPaeth:
				this.encoder = new PngPredictorEncoder(parameters);
				break;
			case PredictorType.PngAverage:
				this.encoder = new PngPredictorEncoder(parameters);
				break;
			case PredictorType.PngSub:
				this.encoder = new PngPredictorEncoder(parameters);
				break;
			case PredictorType.PngUp:
				this.encoder = new PngPredictorEncoder(parameters);
				break;
			default:
				throw new Exception("Unknown Predictor type");
			}
			// PNG and TIFF encoders report their row size; the base value -1 from
			// NullPredictorEncoder selects fixed chunks of BufferSize bytes instead.
			this.rowLength = this.encoder.GetRowLength();
			if (this.rowLength != -1)
			{
				this.inputBuffer = new byte[this.rowLength];
				// The extra byte holds the PNG tag byte that Encode writes before each row.
				this.outputBuffer = new byte[this.rowLength + 1];
				return;
			}
			this.inputBuffer = new byte[BufferSize];
			this.outputBuffer = new byte[BufferSize];
			this.rowLength = BufferSize;
		}
		private void CopyBytes(ref byte[] source, ref int sourceOffset, ref byte[] target, ref int targetOffset, int count)
		{
			for (int i = 0; i < count; i++)
			{
				target[targetOffset + i] = source[sourceOffset + i];
			}
			sourceOffset += count;
			targetOffset += count;
		}
		/// <summary>
		/// Example: rowLength 30, 10 bytes pending, Write of 45: 20 bytes complete the row and it
		/// is encoded, then the other 25 wait in inputBuffer; a following Write of 5 completes the
		/// next row.
		/// </summary>
		public override void Write(byte[] buffer, int offset, int count)
		{
			int position = offset;
			int total = count + this.inputLength;
			while (total >= this.rowLength)
			{
				// The bytes needed to complete the row, taken from the front of the caller's data.
				this.chunkLength = this.rowLength - this.inputLength;
				this.CopyBytes(ref buffer, ref position, ref this.inputBuffer, ref this.inputLength, this.chunkLength);
				// Encode is always given a full rowLength of bytes here, which the PNG encoder
				// needs because it swaps rows after each call.
				int written = this.encoder.Encode(this.outputBuffer, this.inputBuffer, this.rowLength);
				this.outputStream.Write(this.outputBuffer, 0, written);
				if (this.chunkLength != 0)
				{
					count -= this.chunkLength;
				}
				else
				{
					count -= this.rowLength;
				}
				this.chunkLength = 0;
				total -= this.rowLength;
				this.inputLength = 0;
			}
			// Fewer than rowLength bytes are left at this point, and they are appended after any
			// pending bytes.
			if (this.inputLength != 0)
			{
				this.CopyBytes(ref buffer, ref position, ref this.inputBuffer, ref this.inputLength, count);
				return;
			}
			if (total != 0)
			{
				this.CopyBytes(ref buffer, ref position, ref this.inputBuffer, ref this.inputLength, count);
			}
		}
	}
}
