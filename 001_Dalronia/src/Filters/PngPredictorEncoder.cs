/*
 * Applies PNG row filtering, one row per Encode call. Each call writes the tag byte and then each
 * input byte minus its prediction. Each call stores the raw bytes in currentRow and swaps it into
 * previousRow at the end, so the next row is predicted from unfiltered data, as the decoder does.
 * All rows use the single filter chosen at construction.
 */
using System;
namespace Dalronia.Filters {
	////
	// PNG predictors (None, Sub, Up, Average, Paeth)
	//
	// For encoding
	////
	internal class PngPredictorEncoder : PredictorEncoder {
		private int bytesPerPixel;
		private int rowLength;
		private PredictorType predictorType;
		private byte[] currentRow;
		private byte[] previousRow;
		private byte[] swapRow;
		private int rowStart;
		private byte Paeth(byte left, byte above, byte upperLeft)
		{
			int estimate = (int)(left + above - upperLeft);
			int leftDistance = Math.Abs(estimate - (int)left);
			int aboveDistance = Math.Abs(estimate - (int)above);
			int upperLeftDistance = Math.Abs(estimate - (int)upperLeft);
			if (leftDistance <= aboveDistance && leftDistance <= upperLeftDistance)
			{
				return left;
			}
			if (aboveDistance <= upperLeftDistance)
			{
				return above;
			}
			return upperLeft;
		}
		public PngPredictorEncoder(PredictorParameters parameters) : base(parameters)
		{
			if (parameters.Columns < 1)
			{
				throw new Exception("invalid number of columns");
			}
			if (parameters.Colors < 1)
			{
				throw new Exception("invalid number of colors");
			}
			int bits = parameters.BitsPerComponent;
			if (bits != 1 && bits != 2 && bits != 4 && bits != 8 && bits != 16)
			{
				throw new Exception("invalid bits per component");
			}
			long bitsPerPixel = (long)bits * (long)parameters.Colors;
			if ((long)parameters.Columns > (long.MaxValue - 7L) / bitsPerPixel)
			{
				throw new Exception("image width too large");
			}
			long pixelBytes = (bitsPerPixel + 7L) / 8L;
			long rowBytes = (bitsPerPixel * (long)parameters.Columns + 7L) / 8L;
			// The bound keeps bytesPerPixel + rowLength + 1 within int range.
			if (pixelBytes + rowBytes > (long)int.MaxValue - 1L)
			{
				throw new Exception("image width too large");
			}
			this.bytesPerPixel = (int)pixelBytes;
			this.rowLength = (int)rowBytes;
			this.currentRow = new byte[this.bytesPerPixel + this.rowLength];
			this.previousRow = new byte[this.bytesPerPixel + this.rowLength];
			this.swapRow = new byte[this.bytesPerPixel + this.rowLength];
			this.rowStart = this.bytesPerPixel;
			this.predictorType = parameters.Predictor;
			// Any other type, including PngOptimum, falls back to Paeth for every row.
			if (this.predictorType != PredictorType.PngNone && this.predictorType != PredictorType.PngSub && this.predictorType != PredictorType.PngUp && this.predictorType != PredictorType.PngAverage && this.predictorType != PredictorType.PngPaeth)
			{
				this.predictorType = PredictorType.PngPaeth;
			}
		}
		/// <summary>
		/// Expects exactly one row per call, because the row buffers are swapped at the end; output
		/// needs length + 1 bytes for the tag.
		/// </summary>
		public override int Encode(byte[] output, byte[] input, int length)
		{
			output[0] = (byte)((int)this.predictorType - 10);
			switch (this.predictorType)
			{
			case PredictorType.PngNone:
				for (int i = 0; i < length; i++)
				{
					output[i + 1] = input[i];
					this.currentRow[this.rowStart + i] = input[i];
				}
				break;
			case PredictorType.PngPaeth:
				for (int i = 0; i < length; i++)
				{
					// Subtraction wraps modulo 256 through the byte cast; the decoder adds the
					// same Paeth prediction back.
					output[i + 1] = (byte)((int)input[i] - (int)this.Paeth(this.currentRow[this.rowStart + i - this.bytesPerPixel], this.previousRow[this.rowStart + i], this.previousRow[this.rowStart + i - this.bytesPerPixel]));
					this.currentRow[this.rowStart + i] = input[i];
				}
				break;
			case PredictorType.PngSub:
				for (int i = 0; i < length; i++)
				{
					output[i + 1] = (byte)((int)input[i] - (int)this.currentRow[this.rowStart + i - this.bytesPerPixel]);
					this.currentRow[this.rowStart + i] = input[i];
				}
				break;
			case PredictorType.PngUp:
				for (int i = 0; i < length; i++)
				{
					output[i + 1] = (byte)((int)input[i] - (int)this.previousRow[this.rowStart + i]);
					this.currentRow[this.rowStart + i] = input[i];
				}
				break;
			case PredictorType.PngAverage:
				for (int i = 0; i < length; i++)
				{
					// The two neighbours are summed as ints before halving, as in the decoder, so
					// both sides get the same prediction.
					output[i + 1] = (byte)((int)input[i] - (int)((this.previousRow[this.rowStart + i] + this.currentRow[this.rowStart + i - this.bytesPerPixel]) / 2));
					this.currentRow[this.rowStart + i] = input[i];
				}
				break;
			}
			this.swapRow = this.previousRow;
			this.previousRow = this.currentRow;
			this.currentRow = this.swapRow;
			// Counts the tag byte plus the filtered row.
			return length + 1;
		}
		public override int GetRowLength()
		{
			return this.rowLength;
		}
	}
}
