/*
 * Converts runs of pixels whose colour components are stored scaled by their alpha to and from
 * straight gray or ARGB values. Decode and DecodeToArgb divide each component by alpha to undo the
 * scaling, while Encode and FromArgb convert the alpha first and then multiply the components by
 * it. Each method chooses a loop by depth: equal channel maxima need no rescaling, equal red,
 * green and blue maxima share one factor, and otherwise each channel is rescaled on its own.
 * ColorMask serves as the full-scale value. The count of pixels runs from the given index in the
 * source and from the matching index in the target.
 */
using Dalronia.Drawing.Pixels;
using ConverterKind = Dalronia.Drawing.Pixels.PixelFormat2;

namespace Dalronia.Drawing.Pixels.Formats
{
	internal class AlphaScalingConverter : PixelConverter
	{
		/// <summary>
		/// The constructor is private, so Instance is the only object; the base receives
		/// ConverterKind.Argb.
		/// </summary>
		private AlphaScalingConverter() : base(ConverterKind.Argb)
		{}

		public override void Decode(Pixel[] pixels, int pixelIndex, PixelFormatBase format, Pixel[] grayPixels, int grayIndex, PixelFormatBase grayFormat, int count)
		{
			uint grayMax = grayFormat.MaxBitsPerChannel();
			bool sameDepth = grayMax == format.MaxBitsPerChannel();
			uint pixelMask = format.ColorMask;
			uint grayMask = grayFormat.ColorMask;
			// A gray format with a zero ColorMask has no alpha channel, so its alpha is left
			// untouched.
			bool hasAlpha = grayMask != 0;
			// end bounds the source index; the target index j advances in step from grayIndex.
			int end = count + pixelIndex;

			// Example with both masks at 255: components 128,128,128 at alpha 128 give 12800 * 255
			// / 12800 = 255, the full-strength gray that the scaled values represent.
			if (sameDepth)
			{
				for (int i = pixelIndex, j = grayIndex; i < end; i++, j++)
				{
					Pixel pixel = pixels[i];
					Pixel gray = grayPixels[j];
					// Weights 30/59/11 sum to 100, so dividing by 100 keeps the result in range;
					// example 255,255,255 gives 25500/100 = 255 before the alpha scaling. A zero
					// alpha gives 0.
					gray.Component1 = pixel.Alpha == 0 ? 0 : (30 * pixel.Component1 + 59 * pixel.Component2 + 11 * pixel.Component3) * pixelMask / (100 * pixel.Alpha);

					// Moves alpha from the source full scale to the gray one; with equal masks the
					// value is unchanged.
					if (hasAlpha)
					{ gray.Alpha = pixel.Alpha * grayMask / pixelMask; }
				}

				return;
			}

			if (format.RedBits == format.GreenBits && format.GreenBits == format.BlueBits)
			{
				// One factor serves all three channels. The weighted sum is scaled to the gray
				// maximum, divided by this factor (which folds in the 100), and only then
				// multiplied by pixelMask and divided by alpha.
				uint scale = format.RedBits * 100;

				for (int i = pixelIndex, j = grayIndex; i < end; i++, j++)
				{
					Pixel pixel = pixels[i];
					Pixel gray = grayPixels[j];
					gray.Component1 = pixel.Alpha == 0 ? 0 : (30 * pixel.Component1 + 59 * pixel.Component2 + 11 * pixel.Component3) * grayMax / scale * pixelMask / pixel.Alpha;

					if (hasAlpha)
					{ gray.Alpha = pixel.Alpha * grayMask / pixelMask; }
				}

				return;
			}

			for (int i = pixelIndex, j = grayIndex; i < end; i++, j++)
			{
				Pixel pixel = pixels[i];
				Pixel gray = grayPixels[j];
				// Each channel is moved to the gray maximum before weighting, so all three
				// contribute on the same scale; integer division truncates at every step.
				gray.Component1 = pixel.Alpha == 0 ? 0 :
					(30 * (pixel.Component1 * grayMax / format.RedBits) +
					59 * (pixel.Component2 * grayMax / format.GreenBits) +
					11 * (pixel.Component3 * grayMax / format.BlueBits)
					) / 100 * pixelMask / pixel.Alpha;

				if (hasAlpha)
				{ gray.Alpha = pixel.Alpha * grayMask / pixelMask; }
			}
		}

		public override void Encode(Pixel[] grayPixels, int grayIndex, PixelFormatBase grayFormat, Pixel[] pixels, int pixelIndex, PixelFormatBase format, int count)
		{
			uint grayMax = grayFormat.MaxBitsPerChannel();
			bool sameDepth = grayMax == format.MaxBitsPerChannel();
			uint pixelMask = format.ColorMask;
			uint grayMask = grayFormat.ColorMask;
			int end = count + pixelIndex;

			if (sameDepth)
			{
				for (int i = pixelIndex, j = grayIndex; i < end; i++, j++)
				{
					Pixel pixel = pixels[i];
					Pixel gray = grayPixels[j];
					// Alpha must be converted first, because the component line below multiplies
					// by the new pixel.Alpha.
					pixel.Alpha = gray.Alpha * pixelMask / grayMask;
					// Gray is copied into all three channels, each scaled by alpha over the full
					// scale; for example, gray 255 at alpha 128 with mask 255 stores 255 * 128 /
					// 255 = 128.
					pixel.Component1 = pixel.Component2 = pixel.Component3 = gray.Component1 * pixel.Alpha / pixelMask;
				}

				return;
			}

			if (format.RedBits == format.GreenBits && format.GreenBits == format.BlueBits)
			{
				// Here the scale is the channel maximum alone, with no factor of 100, since no
				// weights are involved.
				uint scale = format.RedBits;

				for (int i = pixelIndex, j = grayIndex; i < end; i++, j++)
				{
					Pixel pixel = pixels[i];
					Pixel gray = grayPixels[j];
					pixel.Alpha = gray.Alpha * pixelMask / grayMask;
					pixel.Component1 = pixel.Component2 = pixel.Component3 = gray.Component1 * scale / grayMax * pixel.Alpha / pixelMask;
				}

				return;
			}

			for (int i = pixelIndex, j = grayIndex; i < end; i++, j++)
			{
				Pixel pixel = pixels[i];
				Pixel gray = grayPixels[j];
				pixel.Alpha = gray.Alpha * pixelMask / grayMask;
				// Each channel is scaled to its own maximum before the alpha scaling.
				pixel.Component1 = gray.Component1 * format.RedBits / grayMax * pixel.Alpha / pixelMask;
				pixel.Component2 = gray.Component1 * format.GreenBits / grayMax * pixel.Alpha / pixelMask;
				pixel.Component3 = gray.Component1 * format.BlueBits / grayMax * pixel.Alpha / pixelMask;
			}
		}

		public override void DecodeToArgb(Pixel[] pixels, int pixelIndex, PixelFormatBase format, Pixel[] argbPixels, int argbIndex, PixelFormatBase argbFormat, int count)
		{
			int end = count + pixelIndex;
			uint argbMask = argbFormat.ColorMask;
			uint pixelMask = format.ColorMask;

			// With equal depths only the alpha division is needed; otherwise each channel is also
			// rescaled by the ratio of the ARGB channel maximum to the source one.
			if (format.MaxBitsPerChannel() == argbFormat.MaxBitsPerChannel())
			{
				for (int i = pixelIndex, j = argbIndex; i < end; i++, j++)
				{
					Pixel pixel = pixels[i];
					Pixel argb = argbPixels[j];
					// A zero alpha gives 0 in every channel.
					argb.Alpha = pixel.Alpha * argbMask / pixelMask;
					// The divisor is the already converted argb.Alpha, so the alpha line above has
					// to run first.
					argb.Component1 = argb.Alpha == 0 ? 0 : pixel.Component1 * format.ColorMask / argb.Alpha;
					argb.Component2 = argb.Alpha == 0 ? 0 : pixel.Component2 * format.ColorMask / argb.Alpha;
					argb.Component3 = argb.Alpha == 0 ? 0 : pixel.Component3 * format.ColorMask / argb.Alpha;
				}
				return;
			}

			{
				for (int i = pixelIndex, j = argbIndex; i < end; i++, j++)
				{
					Pixel pixel = pixels[i];
					Pixel argb = argbPixels[j];
					argb.Alpha = pixel.Alpha * argbMask / pixelMask;
					// The channel ratio is folded into one expression; for example, a source
					// maximum of 31 and an ARGB maximum of 255 multiply by 255 and divide by 31
					// times alpha.
					argb.Component1 = argb.Alpha == 0 ? 0 : pixel.Component1 * argbFormat.RedBits * format.ColorMask / (format.RedBits * argb.Alpha);
					argb.Component2 = argb.Alpha == 0 ? 0 : pixel.Component2 * argbFormat.GreenBits * format.ColorMask / (format.GreenBits * argb.Alpha);
					argb.Component3 = argb.Alpha == 0 ? 0 : pixel.Component3 * argbFormat.BlueBits * format.ColorMask / (format.BlueBits * argb.Alpha);
				}

				return;
			}
		}

		public override void FromArgb(Pixel[] argbPixels, int argbIndex, PixelFormatBase argbFormat, Pixel[] pixels, int pixelIndex, PixelFormatBase format, int count)
		{
			int end = count + pixelIndex;
			uint argbMask = argbFormat.ColorMask;
			uint pixelMask = format.ColorMask;

			if (format.MaxBitsPerChannel() == argbFormat.MaxBitsPerChannel())
			{
				for (int i = pixelIndex, j = argbIndex; i < end; i++, j++)
				{
					Pixel pixel = pixels[i];
					Pixel argb = argbPixels[j];
					pixel.Alpha = argb.Alpha * pixelMask / argbMask;
					// Straight components are scaled by alpha over the full scale; for example,
					// 200 at alpha 128 with mask 255 gives 25600 / 255 = 100 after truncation.
					pixel.Component1 = argb.Component1 * argb.Alpha / pixelMask;
					pixel.Component2 = argb.Component2 * argb.Alpha / pixelMask;
					pixel.Component3 = argb.Component3 * argb.Alpha / pixelMask;
				}

				return;
			}

			{
				for (int i = pixelIndex, j = argbIndex; i < end; i++, j++)
				{
					Pixel pixel = pixels[i];
					Pixel argb = argbPixels[j];
					pixel.Alpha = argb.Alpha * pixelMask / argbMask;
					// The divisor combines the ARGB channel maximum with argbMask, so the channel
					// rescale and the alpha scaling happen in one truncating division.
					pixel.Component1 = argb.Component1 * format.RedBits * argb.Alpha / (argbFormat.RedBits * argbMask);
					pixel.Component2 = argb.Component2 * format.GreenBits * argb.Alpha / (argbFormat.GreenBits * argbMask);
					pixel.Component3 = argb.Component3 * format.BlueBits * argb.Alpha / (argbFormat.BlueBits * argbMask);
				}
			}
		}

		/// <summary>
		/// Created once, when the class is first used.
		/// </summary>
		internal static AlphaScalingConverter Instance = new AlphaScalingConverter();
	}
}
