/*
 * Converts runs of pixels between an RGB layout and grey or ARGB layouts, covering count pixels
 * from the given start index in each array. Each method chooses its loop once, before iterating.
 * When both formats report the same maximum channel depth, values are copied or weighted without
 * rescaling. When the three RGB depths are equal, one shared scale is used. Otherwise each channel
 * is rescaled by its own depth. Grey is built from RGB with the weights 30, 59 and 11 and turned
 * back into RGB by repeating the single grey value. The constructor is private, so callers use the
 * static Instance.
 */
using Dalronia.Drawing.Pixels;
using ConverterKind = Dalronia.Drawing.Pixels.PixelFormat2;

namespace Dalronia.Drawing.Pixels.Formats
{
	/// <summary>
	/// Plain converter with no alpha: grey output is always given full opacity and ARGB alpha is
	/// always set to the format's ColorMask.
	/// </summary>
	internal class GrayscaleConverter : PixelConverter
	{
		/// <summary>
		/// Registers the converter under the Rgb kind through the base constructor.
		/// </summary>
		private GrayscaleConverter() : base(ConverterKind.Rgb)
		{ }

		public override void Decode(Pixel[] pixels, int pixelIndex, PixelFormatBase format, Pixel[] grayPixels, int grayIndex, PixelFormatBase grayFormat, int count)
		{
			uint grayMax = grayFormat.MaxBitsPerChannel();
			// When both formats report the same maximum, the weighted sum needs no depth change;
			// for example red 200, green 100, blue 100 gives (6000 + 5900 + 1100) / 100 = 130.
			bool sameDepth = grayMax == format.MaxBitsPerChannel();
			uint grayMask = grayFormat.ColorMask;
			// end is exclusive and measured on the RGB side, while j advances in step from
			// grayIndex.
			int end = count + pixelIndex;

			if (sameDepth)
			{
				for (int i = pixelIndex, j = grayIndex; i < end; i++, j++)
				{
					Pixel pixel = pixels[i];
					Pixel gray = grayPixels[j];
					// Weights sum to 100, so equal channels give back the same grey; 100,100,100
					// gives 100.
					gray.Component1 = (30 * pixel.Component1 + 59 * pixel.Component2 + 11 * pixel.Component3) / 100;
					gray.Alpha = grayMask;
				}

				return;
			}
			// One factor serves all three channels only when their depths are equal, because the
			// weighted sum mixes the channels before scaling.
			if (format.RedBits == format.GreenBits && format.GreenBits == format.BlueBits)
			{
				// Folding the divide-by-100 into scale lets a single division apply both the
				// weighting and the depth change.
				uint scale = format.RedBits * 100;

				for (int i = pixelIndex, j = grayIndex; i < end; i++, j++)
				{
					Pixel pixel = pixels[i];
					Pixel gray = grayPixels[j];
					// Example: channels at 255, RedBits 255, grayMax 15 gives 25500*15/25500 = 15.
					gray.Component1 = (30 * pixel.Component1 + 59 * pixel.Component2 + 11 * pixel.Component3) * grayMax / scale;
					gray.Alpha = grayMask;
				}

				return;
			}

			// For unequal channel depths, each channel is first brought to the grey range and then
			// weighted.
			for (int i = pixelIndex, j = grayIndex; i < end; i++, j++)
			{
				Pixel pixel = pixels[i];
				Pixel gray = grayPixels[j];
				gray.Component1 =
					(30 * (pixel.Component1 * grayMax / format.RedBits) +
					59 * (pixel.Component2 * grayMax / format.GreenBits) +
					11 * (pixel.Component3 * grayMax / format.BlueBits)
					) / 100;
				gray.Alpha = grayMask;
			}
		}

		public override void Encode(Pixel[] grayPixels, int grayIndex, PixelFormatBase grayFormat, Pixel[] pixels, int pixelIndex, PixelFormatBase format, int count)
		{
			uint grayMax = grayFormat.MaxBitsPerChannel();
			bool sameDepth = grayMax == format.MaxBitsPerChannel();
			int end = count + pixelIndex;

			// No path in Encode touches the RGB pixel's alpha; only the three colour channels are
			// written.
			if (sameDepth)
			{
				for (int i = pixelIndex, j = grayIndex; i < end; i++, j++)
				{
					Pixel pixel = pixels[i];
					Pixel gray = grayPixels[j];
					// Equal depths copy grey straight into all three channels.
					pixel.Component1 = pixel.Component2 = pixel.Component3 = gray.Component1;
				}
				return;
			}

			if (format.RedBits == format.GreenBits && format.GreenBits == format.BlueBits)
			{
				// Here scale is the shared channel maximum with no factor of 100, since nothing is
				// weighted on the way out.
				uint scale = format.RedBits;

				for (int i = pixelIndex, j = grayIndex; i < end; i++, j++)
				{
					Pixel pixel = pixels[i];
					Pixel gray = grayPixels[j];
					// Grey 15 at grayMax 15 and scale 255 gives 255.
					pixel.Component1 = pixel.Component2 = pixel.Component3 = gray.Component1 * scale / grayMax;
				}
				return;
			}

			// Each channel gets grey scaled to its own depth; grey 85 at grayMax 255 becomes 85 *
			// 63 / 255 = 21 in a channel whose depth is 63.
			for (int i = pixelIndex, j = grayIndex; i < end; i++, j++)
			{
				Pixel pixel = pixels[i];
				Pixel gray = grayPixels[j];
				pixel.Component1 = gray.Component1 * format.RedBits / grayMax;
				pixel.Component2 = gray.Component1 * format.GreenBits / grayMax;
				pixel.Component3 = gray.Component1 * format.BlueBits / grayMax;
			}

		}

		public override void DecodeToArgb(Pixel[] pixels, int pixelIndex, PixelFormatBase format, Pixel[] argbPixels, int argbIndex, PixelFormatBase argbFormat, int count)
		{
			int end = count + pixelIndex;
			uint argbMask = argbFormat.ColorMask;

			// When the maximum depths match, channels are copied unchanged; any other case uses
			// the per-channel rescale below.
			if (format.MaxBitsPerChannel() == argbFormat.MaxBitsPerChannel())
			{
				for (int i = pixelIndex, j = argbIndex; i < end; i++, j++)
				{
					Pixel pixel = pixels[i];
					Pixel argb = argbPixels[j];
					argb.Alpha = argbMask;
					argb.Component1 = pixel.Component1;
					argb.Component2 = pixel.Component2;
					argb.Component3 = pixel.Component3;
				}
				return;
			}

			{
				for (int i = pixelIndex, j = argbIndex; i < end; i++, j++)
				{
					Pixel pixel = pixels[i];
					Pixel argb = argbPixels[j];
					argb.Alpha = argbMask;
					// Each channel is rescaled by its own depth ratio, so values stay within the
					// target channel's range.
					argb.Component1 = pixel.Component1 * argbFormat.RedBits / format.RedBits;
					argb.Component2 = pixel.Component2 * argbFormat.GreenBits / format.GreenBits;
					argb.Component3 = pixel.Component3 * argbFormat.BlueBits / format.BlueBits;
				}
			}
		}

		public override void FromArgb(Pixel[] argbPixels, int argbIndex, PixelFormatBase argbFormat, Pixel[] pixels, int pixelIndex, PixelFormatBase format, int count)
		{
			int end = count + pixelIndex;

			// Alpha from the ARGB side is dropped; only the colour channels are copied or
			// rescaled.
			if (format.MaxBitsPerChannel() == argbFormat.MaxBitsPerChannel())
			{
				for (int i = pixelIndex, j = argbIndex; i < end; i++, j++)
				{
					Pixel pixel = pixels[i];
					Pixel argb = argbPixels[j];
					pixel.Component1 = argb.Component1;
					pixel.Component2 = argb.Component2;
					pixel.Component3 = argb.Component3;
				}
				return;
			}

			{
				for (int i = pixelIndex, j = argbIndex; i < end; i++, j++)
				{
					Pixel pixel = pixels[i];
					Pixel argb = argbPixels[j];
					// The inverse of the DecodeToArgb rescale: each channel goes from its ARGB
					// depth to the RGB format's own depth for that channel.
					pixel.Component1 = argb.Component1 * format.RedBits / argbFormat.RedBits;
					pixel.Component2 = argb.Component2 * format.GreenBits / argbFormat.GreenBits;
					pixel.Component3 = argb.Component3 * format.BlueBits / argbFormat.BlueBits;
				}
			}
		}

		/// <summary>
		/// The constructor is private, so this shared instance is the only one.
		/// </summary>
		internal static GrayscaleConverter Instance = new GrayscaleConverter();
	}
}
