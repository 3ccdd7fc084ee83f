/*
 * Decodes one CFF operand from n0A34 at index n26DB in the same way as CffFixedReader, except that
 * a leading 255 starts a big-endian 32-bit signed integer.
 */
using CffOperandReader = Dalronia.Fonts.CharStringDecoder;
using System;

namespace Dalronia.Fonts
{
	internal class CffIntegerReader : CffOperandReader
	{
		public CffIntegerReader(byte[] data, Int32 offset, IGlyphMetrics metrics) : base(data, offset, metrics)
		{ }

		internal CffIntegerReader(byte[] data, Int32 offset, CffOperandReader parent) : base(data, offset, parent) { }

		protected override Double ReadNumber()
		{
			//shortint 
			if (n0A34[n26DB] == 28)
			{
				//Значения этого типа превор¤тс¤ в беззнаковые числа сложением 32768
				//таким образом это short, сохраненный как беззнаковый
				n26DB++;
				return (Int16)((n0A34[n26DB++] << 8) | n0A34[n26DB++]);
			}
			//В этом случае превор¤тс¤ в число от -107 до 107
			if (n0A34[n26DB] >= 32 && n0A34[n26DB] <= 246)
			{
				return (n0A34[n26DB++] - 139);
				//В этом случае превор¤тс¤ в число от 108 до 1131
			}
			if (n0A34[n26DB] >= 247 && n0A34[n26DB] <= 250)
			{
				// For example, 248, 10 gives 1*256 + 10 + 108 = 374.
				return ((n0A34[n26DB++] - 247) * 256 + n0A34[n26DB++] + 108);
				//В этом случае превор¤тс¤ в число от -1131 до -108
			}
			if (n0A34[n26DB] >= 251 && n0A34[n26DB] <= 254)
			{
				// For example, 251, 0 gives -108, and 254, 255 gives -1131.
				return (-(n0A34[n26DB++] - 251) * 256 - n0A34[n26DB++] - 108);
				//Это integer 
			}
			if (n0A34[n26DB] == 255)
			{
				n26DB++;
				// The four bytes after the prefix are used in order, high byte first. For example,
				// 255, 0, 0, 1, 0 gives 256, and a first byte of 0x80 or more makes the result
				// negative.
				return (Int32)((n0A34[n26DB++] << 24) | (n0A34[n26DB++] << 16) |
							   (n0A34[n26DB++] << 8) | n0A34[n26DB++]);
			}

			throw new Exception("Incorrect Number format");
		}
	} // class CffIntegerReader
} // namespace Dalronia.Fonts
