/*
 * Packs one 16-bit gray component per pixel, two pixels to each uint word, and converts through
 * GrayScaleConverter.
 */
using System;
using Dalronia.Drawing.Pixels;

namespace Dalronia.Drawing.Imaging.ColorSpaces
{
	using Pixel = Dalronia.Drawing.Pixels.Pixel;
	internal class Format16bppGrayScale : PixelFormatBase
	{
		private Format16bppGrayScale()
		{
			RedBits = LowWordMask;
			BitsPerPixel = 16;
			Converter = GrayScaleConverter.Instance;
		}

		public override void ReadPixel(uint[] data, ref int bitOffset, Pixel pixel)
		{
			// bitOffset >> 5 picks the word, and a non-zero remainder mod 32 selects the upper
			// half. For example, bitOffset 48 reads word 1's upper 16 bits and then advances to
			// 64.
			uint word = data[bitOffset >> 5];
			if (bitOffset % 32 != 0)
			{
				pixel.Component1 = (word & HighWordMask) >> 16;
			}
			else
			{
				pixel.Component1 = (word & LowWordMask);
			}
			bitOffset += BitsPerPixel;
		}

		public override void WritePixel(uint[] data, ref int bitOffset, Pixel pixel)
		{
			uint value = pixel.Component1;
			int index = bitOffset >> 5;
			if (bitOffset % 32 != 0)
			{
				// The mask keeps the other half of the word, so the neighbouring pixel that shares
				// this word survives the write.
				data[index] = ((data[index] & LowWordMask) | value << 16);
			}
			else
			{
				data[index] = ((data[index] & HighWordMask) | value);
			}
			bitOffset += BitsPerPixel;
		}

		public override uint MaxBitsPerChannel()
		{
			return RedBits;
		}

		internal static readonly Format16bppGrayScale Instance = new Format16bppGrayScale();
	}
}
