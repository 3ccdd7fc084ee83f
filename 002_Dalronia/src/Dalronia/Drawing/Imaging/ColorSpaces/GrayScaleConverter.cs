/*
 * Rescales spans of single-component gray pixels between two formats, writing into the
 * destination's existing Pixel objects. Decode and Encode have the same shape. When both formats
 * report the same MaxBitsPerChannel, the gray value is copied; otherwise it is rescaled by integer
 * multiply-then-divide. In every loop, alpha is rescaled by the ratio of the two ColorMask values.
 */
using Dalronia.Drawing.Pixels;

namespace Dalronia.Drawing.Imaging.ColorSpaces
{
	using Pixel = Dalronia.Drawing.Pixels.Pixel;
	using PixelConverter = Dalronia.Drawing.Pixels.PixelConverter;
	internal class GrayScaleConverter : PixelConverter
	{
		internal static GrayScaleConverter Instance = new GrayScaleConverter();

		private GrayScaleConverter() : base(PixelFormat2.GrayScale)
		{
		}

		public override void Decode(Pixel[] source, int sourceOffset, PixelFormatBase sourceFormat, Pixel[] destination, int destinationOffset, PixelFormatBase destinationFormat, int count)
		{
			uint max = destinationFormat.MaxBitsPerChannel();
			bool sameRange = max == sourceFormat.MaxBitsPerChannel();
			uint sourceAlphaMax = sourceFormat.ColorMask;
			uint destinationAlphaMax = destinationFormat.ColorMask;
			int end = count + sourceOffset;
			if (sameRange)
			{
				int index;
				for (index = sourceOffset; index < end; index++)
				{
					Pixel from = source[index];
					// Pixel is a class, so writing through to changes the object held in the
					// destination array. Each destination slot must therefore already hold a
					// Pixel.
					Pixel to = destination[destinationOffset];
					to.Component1 = from.Component1;
					// Multiplying before dividing keeps precision. For example, alpha 128 going
					// from a mask of 255 to one of 65535 becomes 128*65535/255 = 32896.
					to.Alpha = from.Alpha * destinationAlphaMax / sourceAlphaMax;
					destinationOffset++;
				}
				return;
			}
			// The divisor is the source RedBits.
			uint sourceMax = sourceFormat.RedBits;
			int scaledIndex;
			for (scaledIndex = sourceOffset; scaledIndex < end; scaledIndex++)
			{
				Pixel from = source[scaledIndex];
				Pixel to = destination[destinationOffset];
				// Integer division truncates. With max 255 and sourceMax 100, a gray of 50 becomes
				// 50*255/100 = 127.
				to.Component1 = from.Component1 * max / sourceMax;
				to.Alpha = from.Alpha * destinationAlphaMax / sourceAlphaMax;
				destinationOffset++;
			}
		}

		public override void Encode(Pixel[] source, int sourceOffset, PixelFormatBase sourceFormat, Pixel[] destination, int destinationOffset, PixelFormatBase destinationFormat, int count)
		{
			uint max = sourceFormat.MaxBitsPerChannel();
			bool sameRange = max == destinationFormat.MaxBitsPerChannel();
			uint destinationAlphaMax = destinationFormat.ColorMask;
			uint sourceAlphaMax = sourceFormat.ColorMask;
			// end is measured from sourceOffset, where the loop starts.
			int end = count + sourceOffset;
			if (sameRange)
			{
				int index;
				for (index = sourceOffset; index < end; index++)
				{
					Pixel to = destination[destinationOffset];
					Pixel from = source[index];
					to.Component1 = from.Component1;
					to.Alpha = from.Alpha * destinationAlphaMax / sourceAlphaMax;
					destinationOffset++;
				}
				return;
			}
			uint destinationMax = destinationFormat.RedBits;
			int scaledIndex;
			for (scaledIndex = sourceOffset; scaledIndex < end; scaledIndex++)
			{
				Pixel to = destination[destinationOffset];
				Pixel from = source[scaledIndex];
				// This is the reverse of Decode's scaling. With destinationMax 100 and max 255, a
				// gray of 255 becomes 100.
				to.Component1 = from.Component1 * destinationMax / max;
				to.Alpha = from.Alpha * destinationAlphaMax / sourceAlphaMax;
				destinationOffset++;
			}
		}
	}
}
