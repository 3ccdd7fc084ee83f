/*
 * Applies TIFF horizontal differencing in place, replacing each sample with its difference from
 * the same component of the previous pixel, at 1, 2, 4 or 8 bits per sample. It mirrors
 * TiffPredictorDecoder, but the history keeps the original, not the encoded, samples, so each
 * difference is taken against real pixel values. The history and the bytes left in the current row
 * persist across Encode calls and reset at each row boundary.
 */
using System;
namespace Dalronia.Filters {
	////
	// TIFF Predictor
	//
	// For encoding
	////
	internal class TiffPredictorEncoder : PredictorEncoder {
		private const int MaxRowLength = 65566;
		private int bitsPerSample;
		private int rowLength;
		private int samples;
		private int remainingInRow;
		private int history;
		private byte[] buffer;
		private int position;
		public override int GetRowLength()
		{
			return this.rowLength;
		}
		public TiffPredictorEncoder(PredictorParameters parameters) : base(parameters)
		{
			this.samples = parameters.Colors;
			if (parameters.Columns == 0)
			{
				throw new Exception("invalid number of columns (0)");
			}
			if (this.samples < 1 || this.samples > 4)
			{
				throw new Exception("invalid number of samples");
			}
			this.bitsPerSample = parameters.BitsPerComponent;
			if (this.bitsPerSample != 1 && this.bitsPerSample != 2 && this.bitsPerSample != 4 && this.bitsPerSample != 8)
			{
				throw new Exception("invalid bits per sample");
			}
			// GetRowLength returns this value, so PredictorEncodeStream hands Encode one full row
			// at a time.
			int bytesPerRow = (this.bitsPerSample * this.samples * parameters.Columns + 7) / 8;
			if (bytesPerRow > MaxRowLength)
			{
				throw new Exception("image width too large");
			}
			this.rowLength = (this.remainingInRow = bytesPerRow);
		}
		private void Encode1Bit(byte[] input, int length)
		{
			int bits = this.history;
			int shift = this.samples;
			int remaining = this.remainingInRow;
			int count = length;
			this.buffer = input;
			this.position = 0;
			while (count != 0)
			{
				int chunk = remaining;
				if (chunk > count)
				{
					chunk = count;
				}
				count -= chunk;
				remaining -= chunk;
				while (chunk != 0)
				{
					byte value = this.buffer[this.position];
					byte result = 0;
					for (int bit = 7; bit >= 0; bit--)
					{
						// The history shifts first, so bits >> shift reads the bit of the previous
						// pixel while the new slot is still empty.
						bits <<= 1;
						result <<= 1;
						// Subtraction modulo 2 gives the difference bit.
						result |= (byte)(((value >> bit) - (bits >> shift) & 1));
						// The raw bit, not the result, is stored, so later differences use
						// original values.
						bits |= (value >> bit & 1);
					}
					this.buffer[this.position] = result;
					this.position++;
					chunk--;
				}
				if (remaining == 0)
				{
					bits = 0;
					remaining = this.rowLength;
				}
			}
			this.history = bits;
			this.remainingInRow = remaining;
		}
		private void Encode2Bit(byte[] input, int length)
		{
			int bits = this.history;
			int shift = 2 * this.samples;
			int remaining = this.remainingInRow;
			int count = length;
			this.position = 0;
			this.buffer = input;
			while (count != 0)
			{
				int chunk = remaining;
				if (chunk > count)
				{
					chunk = count;
				}
				count -= chunk;
				remaining -= chunk;
				while (chunk != 0)
				{
					byte value = this.buffer[this.position];
					byte result = 0;
					bits <<= 2;
					// Each 2-bit difference is taken modulo 4 before the raw field is added to the
					// history.
					result = (byte)(((int)value >> 6) - (bits >> shift) & 3);
					bits |= ((int)value >> 6 & 3);
					bits <<= 2;
					result <<= 2;
					result |= (byte)(((int)value >> 4) - (bits >> shift) & 3);
					bits |= ((int)value >> 4 & 3);
					bits <<= 2;
					result <<= 2;
					result |= (byte)(((int)value >> 2) - (bits >> shift) & 3);
					bits |= ((int)value >> 2 & 3);
					bits <<= 2;
					result <<= 2;
					result |= (byte)((int)value - (bits >> shift) & 3);
					bits |= (int)value;
					this.buffer[this.position] = result;
					this.position++;
					chunk--;
				}
				if (remaining == 0)
				{
					bits = 0;
					remaining = this.rowLength;
				}
			}
			this.history = bits;
			this.remainingInRow = remaining;
		}
		private void Encode4Bit(byte[] input, int length)
		{
			int bits = this.history;
			int shift = 4 * this.samples;
			int remaining = this.remainingInRow;
			int count = length;
			this.position = 0;
			this.buffer = input;
			while (count != 0)
			{
				int chunk = remaining;
				if (chunk > count)
				{
					chunk = count;
				}
				count -= chunk;
				remaining -= chunk;
				while (chunk != 0)
				{
					byte value = this.buffer[this.position];
					byte result = 0;
					bits <<= 4;
					// Same scheme with 4-bit fields, taken modulo 16.
					result = (byte)(((int)value >> 4) - (bits >> shift) & 15);
					bits |= ((int)value >> 4 & 15);
					bits <<= 4;
					result <<= 4;
					result |= (byte)((int)value - (bits >> shift) & 15);
					bits |= ((int)value & 15);
					this.buffer[this.position] = result;
					this.position++;
					chunk--;
				}
				if (remaining == 0)
				{
					bits = 0;
					remaining = this.rowLength;
				}
			}
			this.history = bits;
			this.remainingInRow = remaining;
		}
		private void Encode8Bit(byte[] input, int length)
		{
			int last = this.history;
			int shift = 8 * this.samples - 8;
			int remaining = this.remainingInRow;
			int count = length;
			this.buffer = input;
			this.position = 0;
			while (count != 0)
			{
				int chunk = remaining;
				if (chunk > count)
				{
					chunk = count;
				}
				count -= chunk;
				remaining -= chunk;
				while (chunk != 0)
				{
					byte value = this.buffer[this.position];
					// Subtracts the original byte samples positions back, wrapping modulo 256; at
					// row start last is 0, so the first pixel passes unchanged.
					byte result = (byte)((int)value - (last >> shift));
					// Stores the original byte so the next difference uses the unencoded value.
					last = (last << 8 | (int)value);
					this.buffer[this.position] = result;
					this.position++;
					chunk--;
				}
				if (remaining == 0)
				{
					last = 0;
					remaining = this.rowLength;
				}
			}
			this.history = last;
			this.remainingInRow = remaining;
		}
		public override int Encode(byte[] output, byte[] input, int length)
		{
			switch (this.bitsPerSample)
			{
			case 1:
				this.Encode1Bit(input, length);
				break;
			case 2:
				this.Encode2Bit(input, length);
				break;
			case 4:
				this.Encode4Bit(input, length);
				break;
			case 8:
				this.Encode8Bit(input, length);
				break;
			}
			// The input array is rewritten with the differences and then copied whole into output,
			// so output must be at least input.Length long.
			this.buffer.CopyTo(output, 0);
			return this.position;
		}
	}
}
