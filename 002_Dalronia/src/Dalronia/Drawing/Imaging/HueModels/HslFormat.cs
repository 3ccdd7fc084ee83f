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

		/// <summary>
		/// HSL pixels are not packed (BitsPerPixel is -1): they live only as Pixel components, so
		/// there are no pixel words to read or write.
		/// </summary>
		public override void ReadPixel(uint[] source, ref int start, Pixel target)
		{
			throw new NotSupportedException("HSL pixels are not packed (BitsPerPixel = -1).");
		}

		public override void WritePixel(uint[] target, ref int start, Pixel source)
		{
			throw new NotSupportedException("HSL pixels are not packed (BitsPerPixel = -1).");
		}
	}
}
