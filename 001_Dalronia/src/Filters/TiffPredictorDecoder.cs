/*
 * Reverses TIFF horizontal differencing in place. Each sample has the same component of the
 * previous pixel in its row added back, working at 1, 2, 4 or 8 bits per sample. The history of
 * recent samples and the bytes left in the current row persist across Predict calls, so rows may
 * be split between calls. Both reset at each row boundary.
 */
using System;
namespace Dalronia.Filters {
	////
	// Tiff Predictor (2)
	//
	// Reference: PDF Reference 4th V1.7
	////
	internal class TiffPredictorDecoder : PredictorBase {
		private const int MaxRowLength = 65566;
		private int bitsPerSample;
		private int rowLength;
		private int samples;
		private int remainingInRow;
		/// <summary>
		/// Recently decoded samples packed as bits, newest lowest; it is cleared at row start, so
		/// the first pixel of each row has nothing added.
		/// </summary>
		private int history;
		private byte[] buffer;
		private int position;
		public TiffPredictorDecoder(PredictorParameters parameters) : base(parameters)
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
			// Example: 3 samples of 8 bits and 10 columns give 30 bytes per row; 1 bit, 1 sample
			// and 10 columns give 2.
			int bytesPerRow = (this.bitsPerSample * this.samples * parameters.Columns + 7) / 8;
			if (bytesPerRow > MaxRowLength)
			{
				throw new Exception("image width too large");
			}
			this.rowLength = (this.remainingInRow = bytesPerRow);
		}
		private void Decode1Bit(byte[] input, int length)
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
					// The new byte is shifted into the low 8 bits under the history.
					bits = (bits << 8 | (int)this.buffer[this.position]);
					// Each bit is XORed, which adds modulo 2, with the bit shift positions higher,
					// from the previous pixel; going from the top bit down means that bit is
					// already decoded.
					bits ^= bits >> shift & 128;
					bits ^= bits >> shift & 64;
					bits ^= bits >> shift & 32;
					bits ^= bits >> shift & 16;
					bits ^= bits >> shift & 8;
					bits ^= bits >> shift & 4;
					bits ^= bits >> shift & 2;
					bits ^= bits >> shift & 1;
					this.buffer[this.position] = (byte)bits;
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
		private void Decode2Bit(byte[] input, int length)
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
					bits <<= 2;
					// After the 2-bit shift the new slot is empty, so bits >> shift brings the
					// same field of the previous pixel to the bottom, and & 3 adds modulo 4.
					bits |= (int)(((int)value >> 6) + (bits >> shift) & 3);
					bits <<= 2;
					bits |= (int)(((int)value >> 4) + (bits >> shift) & 3);
					bits <<= 2;
					bits |= (int)(((int)value >> 2) + (bits >> shift) & 3);
					bits <<= 2;
					bits |= (int)((int)value + (bits >> shift) & 3);
					this.buffer[this.position] = (byte)bits;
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
		private void Decode4Bit(byte[] input, int length)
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
					bits <<= 4;
					// Same scheme with 4-bit fields, adding modulo 16.
					bits |= (int)(((int)value >> 4) + (bits >> shift) & 15);
					bits <<= 4;
					bits |= (int)((int)value + (bits >> shift) & 15);
					this.buffer[this.position] = (byte)bits;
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
		private void Decode8Bit(byte[] input, int length)
		{
			int last = this.history;
			// last >> shift picks the byte samples positions back; with 3 samples, shift is 16 and
			// it reads the byte 3 places earlier; the byte cast drops any higher bits.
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
					// Adds back the same component of the previous pixel, wrapping modulo 256.
					byte value = (byte)((int)this.buffer[this.position] + (last >> shift));
					last = (last << 8 | (int)value);
					this.buffer[this.position] = value;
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
		public override int Predict(byte[] output, byte[] input, int length)
		{
			switch (this.bitsPerSample)
			{
			case 1:
				this.Decode1Bit(input, length);
				break;
			case 2:
				this.Decode2Bit(input, length);
				break;
			case 4:
				this.Decode4Bit(input, length);
				break;
			case 8:
				this.Decode8Bit(input, length);
				break;
			}
			// Decoding happens in the input array, which is then copied whole into output, so
			// output must be at least input.Length long; position equals length here.
			this.buffer.CopyTo(output, 0);
			return this.position;
		}
	}
}
