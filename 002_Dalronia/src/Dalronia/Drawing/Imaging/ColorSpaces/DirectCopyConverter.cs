/*
 * A converter whose ARGB methods do no conversion of their own: both forward the span to the
 * destination format's Converter.Encode. DecodeToArgb passes the formats in their given order.
 * FromArgb passes destinationFormat in the source-format position and sourceFormat in the
 * destination one.
 */
using System;
using Dalronia.Drawing.Pixels;

namespace Dalronia.Drawing.Imaging.ColorSpaces
{
	using Pixel = Dalronia.Drawing.Pixels.Pixel;
	using PixelConverter = Dalronia.Drawing.Pixels.PixelConverter;
	internal class DirectCopyConverter : PixelConverter
	{
		private DirectCopyConverter() : base(PixelFormat2.Rgb)
		{
		}

		public override void DecodeToArgb(Pixel[] source, int sourceOffset, PixelFormatBase sourceFormat, Pixel[] destination, int destinationOffset, PixelFormatBase destinationFormat, int count)
		{
			destinationFormat.Converter.Encode(source, sourceOffset, sourceFormat, destination, destinationOffset, destinationFormat, count);
		}

		public override void FromArgb(Pixel[] source, int sourceOffset, PixelFormatBase sourceFormat, Pixel[] destination, int destinationOffset, PixelFormatBase destinationFormat, int count)
		{
			destinationFormat.Converter.Encode(source, sourceOffset, destinationFormat, destination, destinationOffset, sourceFormat, count);
		}

		internal static DirectCopyConverter Instance = new DirectCopyConverter();
	}
}
