/*
 * Reads one integer charstring operand at the current position and advances past it. Byte 255 is
 * followed by a 32-bit big-endian value; the shorter forms match those of the fixed-point reader.
 */
using System;

namespace Dalronia.Fonts
{
	internal class IntegerOperandReader : CharStringDecoder
	{
		public IntegerOperandReader(byte[] source, int index, IGlyphMetrics font) : base(source, index, font) { }

		internal IntegerOperandReader(byte[] source, int index, CharStringDecoder parent) : base(source, index, parent) { }

		protected override double ReadNumber()
		{
			var first = this.data[this.position];

			if (first == 28)
			{
				this.position++;
				int high = this.data[this.position++] << 8;
				// The cast to short makes the value signed: 28, 0xFF 0xFE gives -2.
				return (short)(high | this.data[this.position++]);
			}
			if (first >= 32 && first <= 246)
			{
				return this.data[this.position++] - 139;
			}
			if (first >= 247 && first <= 250)
			{
				int high = (this.data[this.position++] - 247) * 256;
				return high + this.data[this.position++] + 108;
			}
			if (first >= 251 && first <= 254)
			{
				int high = -(this.data[this.position++] - 251) * 256;
				return high - this.data[this.position++] - 108;
			}
			if (first == 255)
			{
				// For example, 255 followed by 0x00 0x00 0x01 0x00 gives 256.
				this.position++;
				int value = this.data[this.position++] << 24;
				value = value | this.data[this.position++] << 16;
				value = value | this.data[this.position++] << 8;
				return value | this.data[this.position++];
			}
			throw new Exception("Incorrect Number format");
		}
	}
}
