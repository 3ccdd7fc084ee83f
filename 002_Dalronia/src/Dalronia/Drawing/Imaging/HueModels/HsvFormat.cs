/*
 * A singleton HSV format descriptor: hue scaled to 360, saturation and value to 100, alpha mask
 * 255, unpacked, converted by HsvConverter.
 */
using System;
using Dalronia.Drawing.Pixels;

namespace Dalronia.Drawing.Imaging.HueModels
{
	using Pixel = Dalronia.Drawing.Pixels.Pixel;
	internal class HsvFormat : PixelFormatBase
	{
		internal static readonly HsvFormat Instance;

		protected HsvFormat()
		{
			ColorMask = 255u;
			GreenBits = (BlueBits = 100u);
			RedBits = 360u;
			BitsPerPixel = -1;
			Converter = HsvConverter.Instance;
		}

		static HsvFormat()
		{
			Instance = new HsvFormat();
		}

		public override uint MaxBitsPerChannel()
		{
			return RedBits;
		}
	}
}
