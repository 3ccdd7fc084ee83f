/*
 * Decodes one CFF operand from the bytes of n0A34, starting at index n26DB, moves n26DB past the
 * bytes it uses and returns the value as a double. A leading 255 is read as a 16.16 fixed-point
 * value, not as a 32-bit integer. Any prefix outside the handled ranges throws.
 */
using CffOperandReader = Dalronia.Fonts.CharStringDecoder;
using System;

namespace Dalronia.Fonts
{
	class CffFixedReader : CffOperandReader
	{
		/// <summary>
		/// Конструктор
		/// </summary>
		/// <param name="data"></param>
		/// <param name="offset"></param>
		/// <param name="metrics"></param>

		public CffFixedReader(byte[] data, int offset, IGlyphMetrics metrics)
			: base(data, offset, metrics)
		{
		}

		internal CffFixedReader(byte[] data, int offset, CffOperandReader parent) : base(data, offset, parent) {}
		
		protected override double ReadNumber()
		{
			if (n0A34[n26DB] == 28)
			{
				//Значения этого типа превор¤тс¤ в беззнаковые числа сложением 32768
				//таким образом это short, сохраненный как беззнаковый
				n26DB++;
				// The index increments run left to right, because C# evaluates operands in order.
				// For example, the bytes 28, 0xFF, 0x38 give (Int16)0xFF38, which is -200.
				return (Int16)((n0A34[n26DB++] << 8) | n0A34[n26DB++]);
			}
			
			//В этом случае превор¤тс¤ в число от -107 до 107
			if (n0A34[n26DB] >= 32 && n0A34[n26DB] <= 246)
			{
				// A single byte is enough here: 32 gives -107, 139 gives 0 and 246 gives 107.
				return (n0A34[n26DB++] - 139);
			}
			
			//В этом случае превор¤тс¤ в число от 108 до 1131
			if (n0A34[n26DB] >= 247 && n0A34[n26DB] <= 250)
			{
				// For example, 247, 0 gives 108, and 250, 255 gives 3*256 + 255 + 108 = 1131.
				return ((n0A34[n26DB++] - 247)*256 + n0A34[n26DB++] + 108);
			}
			
			//В этом случае превор¤тс¤ в число от -1131 до -108
			if (n0A34[n26DB] >= 251 && n0A34[n26DB] <= 254)
			{
				return (-(n0A34[n26DB++] - 251) * 256 - n0A34[n26DB++] - 108);
			}
			
			//Это integer 
			if (n0A34[n26DB] == 255)
			{
				// The prefix must be followed by four more bytes. If they would run past the end,
				// n26DB is moved to the end so that no further bytes are read.
				if (n26DB + 4 >= n0A34.Length)
				{
					n26DB = n0A34.Length;
					//возвращает 0, так как не известно сколько add
					return 0;
				}
				
				int a = (Int16)(n0A34[n26DB + 1] * 256 + n0A34[n26DB + 2]) ;
				n26DB += 3;
				// The signed 16-bit integer part is added to an unsigned 16-bit fraction. For
				// example, 255, 0x00, 0x01, 0x80, 0x00 gives 1 + 32768/65536 = 1.5.
				return a + ((UInt16)(n0A34[n26DB++] * 256 + n0A34[n26DB++]))/65536.0;
			}
			
			throw new System.Exception("Incorrect Number format");
		}
	} // class CffFixedReader
} // namespace Dalronia.Fonts
