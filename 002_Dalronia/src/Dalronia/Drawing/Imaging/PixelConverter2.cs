/*
 * Abstract base for pixel run converters. Every operation takes a source array, start index and
 * format, a target array, start index and format, and a pixel count. The ResampleMode given at
 * construction is kept in Format.
 */
namespace Dalronia.Drawing.Imaging
{
	internal abstract class PixelConverter2
	{
		internal readonly ResampleMode Format;

		public abstract void ToGrayscale(Pixel[] source, int sourceIndex, PixelConverter sourceFormat, Pixel[] target, int targetIndex, PixelConverter targetFormat, int count);
		public abstract void FromGrayscale(Pixel[] source, int sourceIndex, PixelConverter sourceFormat, Pixel[] target, int targetIndex, PixelConverter targetFormat, int count);
		public abstract void ConvertScaled(Pixel[] source, int sourceIndex, PixelConverter sourceFormat, Pixel[] target, int targetIndex, PixelConverter targetFormat, int count);
		public abstract void FromArgb(Pixel[] source, int sourceIndex, PixelConverter sourceFormat, Pixel[] target, int targetIndex, PixelConverter targetFormat, int count);
		protected PixelConverter2(ResampleMode format)
		{
			this.Format = format;
		}
	}
}
