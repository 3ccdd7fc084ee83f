/*
 * A singleton 16-bit format descriptor whose color mask and RedBits are both 255.
 * MaxBitsPerChannel reports RedBits, and conversion goes through DirectCopyConverter.
 */
using System;
using Dalronia.Drawing.Pixels;

namespace Dalronia.Drawing.Imaging.ColorSpaces
{
	using Pixel = Dalronia.Drawing.Pixels.Pixel;
	internal class Format16bppArgb : PixelFormatBase
	{
		internal static readonly Format16bppArgb Instance = new Format16bppArgb();

		private Format16bppArgb()
		{
			ColorMask = RedBits = 255u;
			BitsPerPixel = 16;
			Converter = DirectCopyConverter.Instance;
		}

		public override uint MaxBitsPerChannel()
		{
			return RedBits;
		}
	}
}
