/*
 * Reads one numeric charstring operand at the current position and advances past it. Bytes 28 and
 * 32 to 254 use the single, two and three byte integer forms, and 255 introduces a 16.16
 * fixed-point value.
 */
using System;

namespace Dalronia.Fonts
{
	internal class FixedOperandReader : CharStringDecoder
	{
		public FixedOperandReader(byte[] source, int index, IGlyphMetrics font) : base(source, index, font) { }

		internal FixedOperandReader(byte[] source, int index, CharStringDecoder parent) : base(source, index, parent) { }

		protected override double ReadNumber()
		{
			var first = this.data[this.position];

			if (first == 28)
			{
				this.position++;
				int high = this.data[this.position++] << 8;
				return (short)(high | this.data[this.position++]);
			}
			if (first >= 32 && first <= 246)
			{
				// A single byte maps to its value minus 139, so 139 gives 0 and 32 gives -107.
				return this.data[this.position++] - 139;
			}
			if (first >= 247 && first <= 250)
			{
				int high = (this.data[this.position++] - 247) * 256;
				return high + this.data[this.position++] + 108;
			}
			if (first >= 251 && first <= 254)
			{
				// For example, 251 followed by 0 gives -(0)*256 - 0 - 108 = -108.
				int high = -(this.data[this.position++] - 251) * 256;
				return high - this.data[this.position++] - 108;
			}
			if (first == 255)
			{
				// If fewer than four bytes follow the marker, the reader jumps to the end and
				// returns 0 instead of reading past the array.
				if (this.position + 4 >= this.data.Length)
				{
					this.position = this.data.Length;
					return 0d;
				}
				// The integer part is signed and the fraction unsigned: 255, 0x00 0x01 0x80 0x00
				// gives 1 + 32768/65536 = 1.5.
				int integerPart = (short)(this.data[this.position + 1] * 256 + this.data[this.position + 2]);
				this.position += 3;
				int fraction = this.data[this.position++] * 256;
				return integerPart + (ushort)(fraction + this.data[this.position++]) / 65536d;
			}
			throw new Exception("Incorrect Number format");
		}
	}
}
