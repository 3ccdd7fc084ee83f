namespace Dalronia.Drawing.Document.PostScript
{
	/// <summary>
	/// Reads and writes image samples of bitsPerComponent bits each (1, 2, 4, 8 or 16) in a byte
	/// array, starting at a bit offset. Sample i takes the bits from bitOffset + i * bitsPerComponent
	/// on. PDF and PostScript sample data is packed from the most significant bit of each byte down;
	/// lowBitFirst packs from the least significant bit up instead. A 16-bit sample is stored high
	/// byte first and reads and writes its high byte through the byte indexer.
	/// </summary>
	internal class BitPacker
	{
		private byte[] data;
		private int bitOffset;
		private int bitsPerComponent;
		private bool lowBitFirst;

		public BitPacker(byte[] data, int bitOffset, int bitsPerComponent, bool lowBitFirst)
		{
			this.data = data;
			this.bitOffset = bitOffset;
			this.bitsPerComponent = bitsPerComponent;
			this.lowBitFirst = lowBitFirst;
		}

		public byte this[int index]
		{
			get
			{
				int bit = bitOffset + index * bitsPerComponent;
				if (bitsPerComponent >= 8)
					return data[bit >> 3];
				int shift = Shift(bit);
				int mask = (1 << bitsPerComponent) - 1;
				return (byte)((data[bit >> 3] >> shift) & mask);
			}
			set
			{
				int bit = bitOffset + index * bitsPerComponent;
				if (bitsPerComponent >= 8)
				{
					data[bit >> 3] = value;
					return;
				}
				int shift = Shift(bit);
				int mask = ((1 << bitsPerComponent) - 1) << shift;
				data[bit >> 3] = (byte)((data[bit >> 3] & ~mask) | ((value << shift) & mask));
			}
		}

		/// <summary>
		/// How far the sample that starts at the bit lies from the low end of its byte.
		/// </summary>
		private int Shift(int bit)
		{
			int inByte = bit & 7;
			return lowBitFirst ? inByte : 8 - bitsPerComponent - inByte;
		}
	}
}
