namespace Dalronia.Drawing.Pixels
{
	internal interface IPixelProcessor
	{
		void Process(Pixel[] source, int sourceIndex, PixelFormatBase sourceFormat, Pixel[] destination, int destinationIndex, PixelFormatBase destinationFormat, int count);
	}

	internal enum PixelFormat2
	{
		Gray,

		GrayAlpha,

		Indexed,

		ColorSpace,

		Rgb,

		Rgba,

		Cmyk,

		// The kinds the converters give their base (PixelConverter's descriptor), read from
		// their constructors.
		GrayScale,

		Argb,

		Hsl,

		Hsv,
	}
}
