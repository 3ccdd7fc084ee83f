using System;
using Dalronia.Drawing.Pixels;

namespace Dalronia.Drawing.Imaging.HueModels
{
	using Pixel = Dalronia.Drawing.Pixels.Pixel;
	/// <summary>
	/// HSL uses the same ranges as HsvFormat, but with its own converter.
	/// </summary>
	internal class HslFormat : PixelFormatBase
	{
		public static readonly HslFormat Instance = new HslFormat();

		protected HslFormat()
		{
			ColorMask = 255u;
			GreenBits = (BlueBits = 100u);
			RedBits = 360u;
			BitsPerPixel = -1;
			Converter = HslConverter.Instance;
		}

		public override uint MaxBitsPerChannel()
		{
			return RedBits;
		}
	}
}
