/*
 * Reverses PNG row filtering on decompressed data. Each row is a tag byte followed by rowLength
 * filtered bytes. Predict can be called with arbitrary slices of the stream, because the row type,
 * the position in the row and both row buffers persist between calls. Each decoded byte is written
 * to the caller's output and also to currentRow, so later bytes and the next row can use it as a
 * neighbour. Output is smaller than input by one byte per tag consumed.
 */
using System;
namespace Dalronia.Filters {
	////
	// PNG predictors (None, Sub, Up, Average, Paeth)
	//
	// Reference: PNG Specification
	////
	internal class PngPredictorDecoder : PredictorBase {
		/// <summary>
		/// Set when a tag byte was the last input of a call and no data followed it, so the next
		/// call decodes with that tag instead of reading another one.
		/// </summary>
		private bool endOfData;
		private int bytesPerPixel;
		private int rowLength;
		private int rowPosition;
		private int inputLength;
		private int inputPosition;
		private int outputPosition;
		private PredictorType rowPredictor;
		private byte[] currentRow;
		private byte[] previousRow;
		private byte[] swapRow;
		/// <summary>
		/// Row buffers start with bytesPerPixel bytes that are never written, so the left neighbour
		/// of the first pixel reads as zero and indexes never go below 0.
		/// </summary>
		private int rowStart;
		private byte Paeth(byte left, byte above, byte upperLeft)
		{
			// Example: left 10, above 20, upperLeft 15 gives estimate 15 and distances 5, 5 and 0,
			// so upperLeft is returned; ties go to left first, then above.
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
		public PngPredictorDecoder(PredictorParameters parameters) : base(parameters)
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
			// Keeps bitsPerPixel * Columns + 7 within long range before the row size is computed.
			if ((long)parameters.Columns > (long.MaxValue - 7L) / bitsPerPixel)
			{
				throw new Exception("image width too large");
			}
			// Example: 3 colors of 8 bits and 10 columns give 24 bits per pixel, 3 pixel bytes and
			// 30 row bytes; 1 bit, 1 color and 10 columns give 1 and 2.
			long pixelBytes = (bitsPerPixel + 7L) / 8L;
			long rowBytes = (bitsPerPixel * (long)parameters.Columns + 7L) / 8L;
			// The row arrays hold pixelBytes + rowBytes bytes, so that sum must fit an int array
			// length.
			if (pixelBytes + rowBytes > (long)int.MaxValue)
			{
				throw new Exception("image width too large");
			}
			this.bytesPerPixel = (int)pixelBytes;
			this.rowLength = (int)rowBytes;
			this.currentRow = new byte[this.bytesPerPixel + this.rowLength];
			this.previousRow = new byte[this.bytesPerPixel + this.rowLength];
			this.swapRow = new byte[this.bytesPerPixel + this.rowLength];
			this.rowStart = this.bytesPerPixel;
			this.inputPosition = 0;
			this.outputPosition = 0;
			this.rowPosition = 0;
		}
		private void DecodeRowPart(byte[] output, byte[] input)
		{
			int i;
			// Decodes only up to the end of the current row or the end of this call's input,
			// whichever comes first; the rest of a split row is decoded on a later call.
			int length = Math.Min(this.rowLength - this.rowPosition, this.inputLength - this.inputPosition);
			switch (this.rowPredictor)
			{
			case PredictorType.PngNone:
				i = 0;
				while (i < length)
				{
					output[this.outputPosition + i] = input[this.inputPosition + i];
					this.currentRow[this.rowStart + this.rowPosition + i] = output[this.outputPosition + i];
					i++;
				}
				break;
			case PredictorType.PngSub:
				i = 0;
				while (i < length)
				{
					// The byte cast wraps the sum modulo 256, undoing the subtraction done by the
					// encoder.
					output[this.outputPosition + i] = (byte)((int)input[this.inputPosition + i] + (int)this.currentRow[this.rowStart + this.rowPosition + i - this.bytesPerPixel]);
					this.currentRow[this.rowStart + this.rowPosition + i] = output[this.outputPosition + i];
					i++;
				}
				break;
			case PredictorType.PngUp:
				i = 0;
				while (i < length)
				{
					output[this.outputPosition + i] = (byte)((int)input[this.inputPosition + i] + (int)this.previousRow[this.rowStart + this.rowPosition + i]);
					this.currentRow[this.rowStart + this.rowPosition + i] = output[this.outputPosition + i];
					i++;
				}
				break;
			case PredictorType.PngAverage:
				i = 0;
				while (i < length)
				{
					// Both neighbours are promoted to int before halving, so 200 above and 100 to
					// the left average to 150 without 8-bit overflow.
					output[this.outputPosition + i] = (byte)((int)input[this.inputPosition + i] + (int)((this.previousRow[this.rowStart + this.rowPosition + i] + this.currentRow[this.rowStart + this.rowPosition + i - this.bytesPerPixel]) / 2));
					this.currentRow[this.rowStart + this.rowPosition + i] = output[this.outputPosition + i];
					i++;
				}
				break;
			case PredictorType.PngPaeth:
				i = 0;
				while (i < length)
				{
					output[this.outputPosition + i] = (byte)((int)input[this.inputPosition + i] + (int)this.Paeth(this.currentRow[this.rowStart + this.rowPosition + i - this.bytesPerPixel], this.previousRow[this.rowStart + this.rowPosition + i], this.previousRow[this.rowStart + this.rowPosition + i - this.bytesPerPixel]));
					this.currentRow[this.rowStart + this.rowPosition + i] = output[this.outputPosition + i];
					i++;
				}
				break;
			}
			// A length of 0 happens when a tag byte was the last byte of the input.
			if (length == 0)
			{
				this.endOfData = true;
			}
			else
			{
				this.endOfData = false;
			}
			this.outputPosition += length;
			this.inputPosition += length;
			this.rowPosition += length;
		}
		private void ReadRowType(byte[] input)
		{
			if (this.endOfData)
			{
				return;
			}
			if (this.inputPosition < this.inputLength)
			{
				try
				{
					// The tag byte is offset by 10 to map onto PredictorType, matching the -10 in
					// PngPredictorEncoder.
					this.rowPredictor = (PredictorType)(input[this.inputPosition] + 10);
					if (this.rowPredictor == PredictorType.PngNone)
					{
						Console.WriteLine("");
					}
					this.inputPosition++;
					this.rowPosition = 0;
					// The finished row becomes previousRow for the Up, Average and Paeth filters,
					// and the old previous buffer is reused as the new current row.
					this.swapRow = this.previousRow;
					this.previousRow = this.currentRow;
					this.currentRow = this.swapRow;
				}
				catch
				{
					throw new Exception("Unknown Predictor type");
				}
			}
		}
		public override int Predict(byte[] output, byte[] input, int length)
		{
			// Input and output positions restart at 0 on each call, while rowPosition carries
			// over; a rowPosition of rowLength means the next input byte is a tag.
			this.inputLength = length;
			this.inputPosition = 0;
			this.outputPosition = 0;
			while (this.inputPosition < this.inputLength)
			{
				if (this.rowPosition == 0 || this.rowPosition == this.rowLength)
				{
					this.ReadRowType(input);
				}
				this.DecodeRowPart(output, input);
			}
			return this.outputPosition;
		}
	}
}
