/*
 * Reads and writes 32-bit pixels packed one per word: blue sits in the low byte, then green, then
 * red. The top byte is ignored on read and written as zero, and bitOffset >> 5 selects the word.
 */
using Dalronia.Drawing.Pixels;

namespace Dalronia.Drawing.Pixels.Formats
{
	internal class Format32bppRgb : PixelFormatBase
	{
		protected Format32bppRgb()
		{
			// The channel fields hold the maximum value 255 rather than a bit count, and
			// MaxBitsPerChannel reports that value.
			RedBits = GreenBits = BlueBits = 0xFF;
			BitsPerPixel = 32;

			Converter = GrayscaleConverter.Instance;
		}

		public override void ReadPixel(uint[] data, ref int bitOffset, Pixel pixel)
		{
			uint value = data[bitOffset >> 5];

			pixel.Component3 = value & 0xFF;
			pixel.Component2 = (value & Byte1Mask) >> 8;
			pixel.Component1 = (value & Byte2Mask) >> 16;
			bitOffset += BitsPerPixel;
		}

		public override void WritePixel(uint[] data, ref int bitOffset, Pixel pixel)
		{
			data[bitOffset >> 5] = pixel.Component1 << 16 | pixel.Component2 << 8 | pixel.Component3;

			bitOffset += BitsPerPixel;
		}

		public override uint MaxBitsPerChannel()
		{
			return RedBits;
		}
		
		internal static readonly Format32bppRgb Instance = new Format32bppRgb();
	}
}
