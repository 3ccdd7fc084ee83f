/*
 * A singleton 24-bit format descriptor with RedBits set to LowWordMask and a color mask of 255. It
 * converts through DirectCopyConverter, and MaxBitsPerChannel reports RedBits.
 */
using System;
using Dalronia.Drawing.Pixels;

namespace Dalronia.Drawing.Imaging.ColorSpaces
{
	using Pixel = Dalronia.Drawing.Pixels.Pixel;
	internal class Format24bppRgb2 : PixelFormatBase
	{
		internal static readonly Format24bppRgb2 Instance = new Format24bppRgb2();

		private Format24bppRgb2()
		{
			RedBits = LowWordMask;
			ColorMask = 255u;
			BitsPerPixel = 24;
			Converter = DirectCopyConverter.Instance;
		}

		public override uint MaxBitsPerChannel()
		{
			return RedBits;
		}
	}
}
