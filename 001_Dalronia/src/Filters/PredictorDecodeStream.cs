/*
 * Read-only stream that reads blocks from a base stream, runs them through a predictor decoder and
 * serves the decoded bytes. Decoded bytes not yet consumed stay in outputBuffer between Read
 * calls, tracked by outputOffset and available. Seeking, writing, Flush and SetLength throw;
 * Length and Position report -1.
 */
using System;
using System.IO;
namespace Dalronia.Filters {
	////
	// For Predictor decoding (i.e. inflate flate filter)
	////
	internal class PredictorDecodeStream : Stream {
		private Stream baseStream;
		/// <summary>
		/// Both buffers have the same size because Predict writes at most as many bytes as it
		/// receives.
		/// </summary>
		public const int BufferSize = 131072;
		private PredictorBase predictor;
		private byte[] inputBuffer;
		private byte[] outputBuffer;
		private int outputOffset;
		private int bytesRead;
		private int available;
		private int totalRead;
		public override bool CanRead
		{
			get
			{
				return true;
			}
		}
		public override bool CanWrite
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
		public override void Flush()
		{
			throw new Exception("Flush() is not supported on DataDecoderPredictor stream");
		}
		public override long Length
		{
			get
			{
				return -1L;
			}
		}
		public override void SetLength(long Length)
		{
			throw new Exception("SetLength() is not supported on DecoderDataPredictor stream");
		}
		public override long Position
		{
			get
			{
				return -1L;
			}
			set
			{
				throw new Exception("Setting position is not supported on DecoderDataPredictor stream");
			}
		}
		public override long Seek(long offset, SeekOrigin origin)
		{
			throw new Exception("Seek is not supported on DecoderDataPredictor Stream");
		}
		public override void Write(byte[] buffer, int offset, int count)
		{
			throw new Exception("Write is not supported on DecoderDataPredictor Stream");
		}
		public PredictorDecodeStream(Stream source, PredictorParameters parameters)
		{
			this.baseStream = source;
			this.inputBuffer = new byte[BufferSize];
			this.outputBuffer = new byte[BufferSize];
			switch (parameters.Predictor)
			{
			case PredictorType.None:
				this.predictor = new NoPredictor(parameters);
				return;
			case PredictorType.Tiff:
				this.predictor = new TiffPredictorDecoder(parameters);
				return;
			// Every PNG type, including PngOptimum, uses the same decoder, since the tag byte on
			// each row picks the actual filter.
			case PredictorType.PngNone:
				this.predictor = new PngPredictorDecoder(parameters);
				return;
			case PredictorType.PngOptimum:
				this.predictor = new PngPredictorDecoder(parameters);
				return;
			case PredictorType.PngPaeth:
				this.predictor = new PngPredictorDecoder(parameters);
				return;
			case PredictorType.PngAverage:
				this.predictor = new PngPredictorDecoder(parameters);
				return;
			case PredictorType.PngSub:
				this.predictor = new PngPredictorDecoder(parameters);
				return;
			case PredictorType.PngUp:
				this.predictor = new PngPredictorDecoder(parameters);
				return;
			default:
				throw new Exception("Unknown Predictor type");
			}
		}
		public override int Read(byte[] buffer, int offset, int count)
		{
			// The caller's buffer must hold count bytes from offset.
			if (buffer.Length - offset < count)
			{
				throw new Exception("Unsufficient buffer size");
			}
			this.bytesRead = 0;
			while (true)
			{
				// Example: with 4 bytes left over and count 10, the 4 are copied, count drops to
				// 6, and a refill supplies the rest.
				if (this.available != 0)
				{
					int length = Math.Min(this.available, count);
					for (int i = 0; i < length; i++)
					{
						buffer[offset + this.bytesRead + i] = this.outputBuffer[this.outputOffset + i];
					}
					this.outputOffset += length;
					count -= length;
					this.bytesRead += length;
					this.available -= length;
					this.totalRead += length;
					if (count == 0)
					{
						break;
					}
				}
				else
				{
					// A refill replaces whatever outputBuffer held; this branch runs only after
					// available has reached 0.
					this.available = this.baseStream.Read(this.inputBuffer, 0, BufferSize);
					if (this.available < 0)
					{
						this.available = 0;
					}
					if (this.available > 0)
					{
						// From here on, available is the count of decoded bytes in outputBuffer,
						// not the count of raw bytes read.
						this.available = this.predictor.Predict(this.outputBuffer, this.inputBuffer, this.available);
					}
					this.outputOffset = 0;
					// A refill that yields no decoded bytes ends the call, returning whatever has
					// been copied so far.
					if (this.available < 1)
					{
						break;
					}
				}
			}
			return this.bytesRead;
		}
	}
}
