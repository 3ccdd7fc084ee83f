/*
 * Per-pixel format conversion and color effects over Pixel arrays. Every conversion and effect
 * method walks count pixels from a source offset and a target offset in step, setting fields on
 * the target elements. The conversion overrides rescale red, green, blue and alpha between two
 * formats' ranges, with shortcuts when the ranges agree (and, for the grayscale pair, when the
 * three channel maxima are equal). The effect methods stay inside one format, and all but
 * AdjustBrightness, AdjustContrast and ReplaceColor rely on the private Luminance weighting.
 */
using System;

namespace Dalronia.Drawing.Imaging.Formats
{
	internal class PixelTransformer : PixelConverter2
	{
		private PixelTransformer()
			: base(ResampleMode.Default)
		{
		}

		/// <summary>
		/// The gray level is stored in target.Red only, and alpha is rescaled between the two
		/// opaque maxima; FromGrayscale reads the level back from Red.
		/// </summary>
		public override void ToGrayscale(Pixel[] pixels, int offset, PixelConverter format, Pixel[] grayPixels, int grayOffset, PixelConverter grayFormat, int count)
		{
			uint grayMax = grayFormat.MaxComponent();
			Boolean sameRange = grayMax == format.MaxComponent();

			uint opaque = format.OpaqueMax;
			uint grayOpaque = grayFormat.OpaqueMax;

			int end = count + offset;

#pragma warning disable IDE0031
			if (sameRange)
#pragma warning restore IDE0031
			{
				for (Int32 i = offset, j = grayOffset; i < end; i++, j++)
				{
					Pixel source = pixels[i];
					Pixel target = grayPixels[j];
					target.Red = (30 * source.Red + 59 * source.Green + 11 * source.Blue) / 100;
					target.Alpha = source.Alpha * grayOpaque / opaque;
				}

				return;
			}

			if ((format.RedMax == format.GreenMax) && (format.GreenMax == format.BlueMax))
			{
				// Folding the scale into one divide: with channel maxima of 31 and a gray max of
				// 255, white (31,31,31) gives 3100*255/3100 = 255.
				UInt32 divisor = format.RedMax * 100;

				for (Int32 i = offset, j = grayOffset; i < end; i++, j++)
				{
					Pixel source = pixels[i];
					Pixel target = grayPixels[j];
					target.Red = (30 * source.Red + 59 * source.Green + 11 * source.Blue) * grayMax / divisor;
					target.Alpha = source.Alpha * grayOpaque / opaque;
				}

				return;
			}

			for (Int32 i = offset, j = grayOffset; i < end; i++, j++)
			{
				Pixel source = pixels[i];
				Pixel target = grayPixels[j];

				// Each channel is brought into the gray range before weighting, so a channel with
				// a wider range does not outweigh the others.
				target.Red = (30 * (source.Red * grayMax / format.RedMax) +
					59 * (source.Green * grayMax / format.GreenMax) +
					11 * (source.Blue * grayMax / format.BlueMax)) / 100;
				target.Alpha = source.Alpha * grayOpaque / opaque;
			}
		}

		/// <summary>
		/// Reverses ToGrayscale: it copies the level from gray.Red into all three channels, scaling
		/// per channel when ranges differ, and rescales alpha in the opposite direction.
		/// </summary>
		public override void FromGrayscale(Pixel[] grayPixels, int grayOffset, PixelConverter grayFormat, Pixel[] pixels, int offset, PixelConverter format, int count)
		{
			UInt32 grayMax = grayFormat.MaxComponent();
			Boolean sameRange = grayMax == format.MaxComponent();

			UInt32 opaque = format.OpaqueMax;
			UInt32 grayOpaque = grayFormat.OpaqueMax;

			Int32 end = count + offset;

#pragma warning disable IDE0031
			if (sameRange)
#pragma warning restore IDE0031
			{
				for (Int32 i = offset, j = grayOffset; i < end; i++, j++)
				{
					Pixel target = pixels[i];
					Pixel gray = grayPixels[j];
					target.Red = target.Green = target.Blue = gray.Red;
					target.Alpha = gray.Alpha * opaque / grayOpaque;
				}

				return;
			}

			if ((format.RedMax == format.GreenMax) && (format.GreenMax == format.BlueMax))
			{
				UInt32 channelMax = format.RedMax;

				for (Int32 i = offset, j = grayOffset; i < end; i++, j++)
				{
					Pixel target = pixels[i];
					Pixel gray = grayPixels[j];
					// A gray level of 255 with grayMax 255 and channelMax 31 becomes 255*31/255 =
					// 31 in each channel.
					target.Red = target.Green = target.Blue = gray.Red * channelMax / grayMax;
					target.Alpha = gray.Alpha * opaque / grayOpaque;
				}

				return;
			}

			for (Int32 i = offset, j = grayOffset; i < end; i++, j++)
			{
				Pixel target = pixels[i];
				Pixel gray = grayPixels[j];

				target.Red = gray.Red * format.RedMax / grayMax;
				target.Green = gray.Red * format.GreenMax / grayMax;
				target.Blue = gray.Red * format.BlueMax / grayMax;
				target.Alpha = gray.Alpha * opaque / grayOpaque;
			}
		}

		public override void ConvertScaled(Pixel[] source, int sourceOffset, PixelConverter sourceFormat, Pixel[] target, int targetOffset, PixelConverter targetFormat, int count)
		{
			Int32 end = count + sourceOffset;
			UInt32 targetOpaque = targetFormat.OpaqueMax;
			UInt32 sourceOpaque = sourceFormat.OpaqueMax;

#pragma warning disable IDE0031
			// A shared MaxComponent is treated as matching ranges, so only alpha is rescaled.
			if (sourceFormat.MaxComponent() == targetFormat.MaxComponent())
#pragma warning restore IDE0031
			{
				for (Int32 i = sourceOffset, j = targetOffset; i < end; i++, j++)
				{
					Pixel from = source[i];
					Pixel to = target[j];

					to.Red = from.Red;
					to.Green = from.Green;
					to.Blue = from.Blue;
					to.Alpha = from.Alpha * targetOpaque / sourceOpaque;
				}

				return;
			}

			for (Int32 i = sourceOffset, j = targetOffset; i < end; i++, j++)
			{
				Pixel from = source[i];
				Pixel to = target[j];

				to.Red = from.Red * targetFormat.RedMax / sourceFormat.RedMax;
				to.Green = from.Green * targetFormat.GreenMax / sourceFormat.GreenMax;
				to.Blue = from.Blue * targetFormat.BlueMax / sourceFormat.BlueMax;
				to.Alpha = from.Alpha * targetOpaque / sourceOpaque;
			}
		}

		/// <summary>
		/// Here i walks the destination pixels from offset and j walks the ARGB source, so end is
		/// measured from offset.
		/// </summary>
		public override void FromArgb(Pixel[] argbPixels, int argbOffset, PixelConverter argbFormat, Pixel[] pixels, int offset, PixelConverter format, int count)
		{
			Int32 end = count + offset;
			UInt32 argbOpaque = argbFormat.OpaqueMax;
			UInt32 opaque = format.OpaqueMax;

#pragma warning disable IDE0031
			if (format.MaxComponent() == argbFormat.MaxComponent())
#pragma warning restore IDE0031
			{
				for (Int32 i = offset, j = argbOffset; i < end; i++, j++)
				{
					Pixel to = pixels[i];
					Pixel from = argbPixels[j];

					to.Red = from.Red;
					to.Green = from.Green;
					to.Blue = from.Blue;
					to.Alpha = from.Alpha * opaque / argbOpaque;
				}

				return;
			}

			for (Int32 i = offset, j = argbOffset; i < end; i++, j++)
			{
				Pixel to = pixels[i];
				Pixel from = argbPixels[j];
				to.Red = from.Red * format.RedMax / argbFormat.RedMax;
				to.Green = from.Green * format.GreenMax / argbFormat.GreenMax;
				to.Blue = from.Blue * format.BlueMax / argbFormat.BlueMax;
				to.Alpha = from.Alpha * opaque / argbOpaque;
			}
		}

		/// <summary>
		/// Integer weights 30, 59 and 11 sum to 100 and the result is truncated; pure red 255 gives
		/// 7650/100 = 76.
		/// </summary>
		private static UInt32 Luminance(UInt32 R, UInt32 G, UInt32 B)
		{
			return (30 * R + 59 * G + 11 * B) / 100;
		}

		/// <summary>
		/// Shifts each channel by percent of its own maximum and clamps to 0..max, leaving alpha
		/// unchanged. With RedMax 255 and percent 20, red 230 becomes 281 and is clamped to 255;
		/// with percent -50, red 100 becomes -27 and is clamped to 0.
		/// </summary>
		public void AdjustBrightness(Pixel[] source, int sourceOffset, PixelConverter format, Pixel[] target, int targetOffset, int count, Int32 percent)
		{
			Int32 end = count + sourceOffset;

			for (Int32 i = sourceOffset, j = targetOffset; i < end; i++, j++)
			{
				Pixel from = source[i];
				Pixel to = target[j];

				// Int64 arithmetic lets a negative shift drop below zero before the clamp rather
				// than wrapping as UInt32.
				to.Red = Math.Min(format.RedMax, (UInt32)Math.Max(0L, from.Red + ((Int64)percent * format.RedMax) / 100));
				to.Green = Math.Min(format.GreenMax, (UInt32)Math.Max(0L, from.Green + ((Int64)percent * format.GreenMax) / 100));
				to.Blue = Math.Min(format.BlueMax, (UInt32)Math.Max(0L, from.Blue + ((Int64)percent * format.BlueMax) / 100));
				to.Alpha = from.Alpha;
			}
		}

		/// <summary>
		/// Moves channels toward or away from the midpoint max/2 (127 for max 255), clamping to
		/// 0..max and copying alpha.
		/// </summary>
		public void AdjustContrast(Pixel[] source, int sourceOffset, PixelConverter format, Pixel[] target, int targetOffset, int count, Int32 percent)
		{
			Int32 end = count + sourceOffset;

			UInt32 redMax = format.RedMax;
			UInt32 greenMax = format.GreenMax;
			UInt32 blueMax = format.BlueMax;
			Int32 redMid = (Int32)redMax / 2;
			Int32 greenMid = (Int32)greenMax / 2;
			Int32 blueMid = (Int32)blueMax / 2;

#pragma warning disable IDE0031
			// A non-positive percent scales the distance from mid by (100+percent)/100. Percent
			// -50 takes red 227 to 100*50/100+127 = 177, and percent -100 flattens every channel
			// to mid.
			if (percent <= 0)
#pragma warning restore IDE0031
			{
				Int32 factor = 100 + percent;

				for (Int32 i = sourceOffset, j = targetOffset; i < end; i++, j++)
				{
					Pixel from = source[i];
					Pixel to = target[j];

					to.Red = Math.Min(redMax, (UInt32)Math.Max(0, ((Int32)from.Red - redMid) * factor / 100 + redMid));
					to.Green = Math.Min(greenMax, (UInt32)Math.Max(0, ((Int32)from.Green - greenMid) * factor / 100 + greenMid));
					to.Blue = Math.Min(blueMax, (UInt32)Math.Max(0, ((Int32)from.Blue - blueMid) * factor / 100 + blueMid));
					to.Alpha = from.Alpha;
				}

				return;
			}

			// A positive percent multiplies the distance by 100/(100.1-percent); the extra 0.1
			// keeps the divisor above zero at 100, where the factor reaches 1000. At percent 50,
			// red 227 gives about 199.6+127, which is clamped to 255.
			for (Int32 i = sourceOffset, j = targetOffset; i < end; i++, j++)
			{
				Pixel from = source[i];
				Pixel to = target[j];
				to.Red = Math.Min(redMax, (UInt32)Math.Max(0d, ((Int32)from.Red - redMid) * 100 / (100.1 - percent) + redMid));
				to.Green = Math.Min(greenMax, (UInt32)Math.Max(0d, ((Int32)from.Green - greenMid) * 100 / (100.1 - percent) + greenMid));
				to.Blue = Math.Min(blueMax, (UInt32)Math.Max(0d, ((Int32)from.Blue - blueMid) * 100 / (100.1 - percent) + blueMid));
				to.Alpha = from.Alpha;
			}
		}

		public void Threshold(Pixel[] source, int sourceOffset, PixelConverter format, Pixel[] target, int targetOffset, int count, Int32 percent)
		{
			Int32 end = count + sourceOffset;

			// The level is in MaxComponent units: max 255 at 50 percent gives 127. The comparison
			// is strict, so a luminance equal to level is turned off, and at 100 percent no pixel
			// of equal-max channels passes.
			UInt32 level = (UInt32)((format.MaxComponent() * (Int64)percent) / 100);
			UInt32 redMax = format.RedMax;
			UInt32 greenMax = format.GreenMax;
			UInt32 blueMax = format.BlueMax;

#pragma warning disable IDE0031
			// With equal channel maxima, luminance is already in level's units and one maximum
			// serves all three channels.
			if ((redMax == greenMax) && (redMax == blueMax))
#pragma warning restore IDE0031
			{
				for (Int32 i = sourceOffset, j = targetOffset; i < end; i++, j++)
				{
					Pixel from = source[i];
					Pixel to = target[j];

					Double luminance = Luminance(from.Red, from.Green, from.Blue);
					UInt32 value = luminance > level ? blueMax : 0;

					to.Red = to.Green = value;

					to.Blue = value;

					to.Alpha = from.Alpha;
				}

				return;
			}

			for (Int32 i = sourceOffset, j = targetOffset; i < end; i++, j++)
			{
				Pixel from = source[i];
				Pixel to = target[j];

				// Channels are rescaled to MaxComponent first so the luminance can be compared
				// with level.
				UInt32 luminance = Luminance(from.Red * format.MaxComponent() / redMax,
					from.Green * format.MaxComponent() / greenMax,
					from.Blue * format.MaxComponent() / blueMax);

				Boolean above = luminance > level;

				// Each channel snaps to its own maximum or to zero.
				to.Red = above ? redMax : 0;
				to.Green = above ? greenMax : 0;
				to.Blue = above ? blueMax : 0;
				to.Alpha = from.Alpha;
			}
		}

		/// <summary>
		/// When ranges differ, channels are scaled to max before luminance is computed, and the
		/// result is scaled from max into each channel's range.
		/// </summary>
		public void Grayscale(Pixel[] source, int sourceOffset, PixelConverter format, Pixel[] target, int targetOffset, int count)
		{
			Int32 end = count + sourceOffset;

			UInt32 max = format.MaxComponent();
			UInt32 redMax = format.RedMax;
			UInt32 greenMax = format.GreenMax;
			UInt32 blueMax = format.BlueMax;

#pragma warning disable IDE0031
			if ((redMax == greenMax) && (redMax == blueMax))
#pragma warning restore IDE0031
			{
				for (Int32 i = sourceOffset, j = targetOffset; i < end; i++, j++)
				{
					Pixel from = source[i];
					Pixel to = target[j];

					to.Red = to.Green = to.Blue = Luminance(from.Red, from.Green, from.Blue);
					to.Alpha = from.Alpha;
				}

				return;
			}

			for (Int32 i = sourceOffset, j = targetOffset; i < end; i++, j++)
			{
				Pixel from = source[i];
				Pixel to = target[j];
				// Example with maxima 31, 63 and 31 and MaxComponent 63: pixel (31,63,31) scales
				// to (63,63,63), has luminance 63, and is written back as (31,63,31).
				UInt32 gray = Luminance(from.Red * max / redMax, from.Green * max / greenMax, from.Blue * max / blueMax);
				to.Red = gray * redMax / max;
				to.Green = gray * greenMax / max;
				to.Blue = gray * blueMax / max;
				to.Alpha = from.Alpha;
			}
		}

		/// <summary>
		/// Keeps the luminance in red and takes 12/13 and 11/13 of it for green and blue, so gray
		/// 130 gives (130,120,110). Alpha is copied.
		/// </summary>
		public void Sepia(Pixel[] source, int sourceOffset, PixelConverter format, Pixel[] target, int targetOffset, int count)
		{
			Int32 end = count + sourceOffset;

			UInt32 max = format.MaxComponent();
			UInt32 redMax = format.RedMax;
			UInt32 greenMax = format.GreenMax;
			UInt32 blueMax = format.BlueMax;

#pragma warning disable IDE0031
			if ((redMax == greenMax) && (redMax == blueMax))
#pragma warning restore IDE0031
			{
				for (Int32 i = sourceOffset, j = targetOffset; i < end; i++, j++)
				{
					Pixel from = source[i];
					Pixel to = target[j];
					UInt32 gray = Luminance(from.Red, from.Green, from.Blue);
					to.Red = gray;
					to.Green = gray * 12 / 13;
					to.Blue = gray * 11 / 13;
					to.Alpha = from.Alpha;
				}

				return;
			}

			for (Int32 i = sourceOffset, j = targetOffset; i < end; i++, j++)
			{
				Pixel from = source[i];
				Pixel to = target[j];
				UInt32 gray = Luminance(from.Red, from.Green, from.Blue);
				// Scales gray from MaxComponent into each channel's range, folding the 12/13 and
				// 11/13 ratios into a single division.
				to.Red = gray * redMax / max;
				to.Green = (gray * greenMax * 12) / (max * 13);
				to.Blue = (gray * blueMax * 11) / (max * 13);
				to.Alpha = from.Alpha;
			}
		}

		/// <summary>
		/// The 0-255 color bytes are first scaled into the format's ranges. A pixel whose red,
		/// green and blue each lie within 1 of the scaled old color gets the new color, including
		/// its scaled alpha. Every other pixel is copied unchanged, and alpha plays no part in the
		/// match.
		/// </summary>
		public void ReplaceColor(Pixel[] source, int sourceOffset, PixelConverter format, Pixel[] target, int targetOffset, int count, System.Drawing.Color oldColor, System.Drawing.Color newColor)
		{
			UInt32 oldRed = (oldColor.R * format.RedMax) / 255;
			UInt32 oldGreen = (oldColor.G * format.GreenMax) / 255;
			UInt32 oldBlue = (oldColor.B * format.BlueMax) / 255;
			UInt32 newRed = (newColor.R * format.RedMax) / 255;
			UInt32 newGreen = (newColor.G * format.GreenMax) / 255;
			UInt32 newBlue = (newColor.B * format.BlueMax) / 255;
			UInt32 newAlpha = (newColor.A * format.OpaqueMax) / 255;
			Int32 end = count + sourceOffset;

			for (Int32 i = sourceOffset, j = targetOffset; i < end; i++, j++)
			{
				Pixel from = source[i];
				Pixel to = target[j];

				// In the default unchecked context the UInt32 difference wraps when from is
				// smaller, and the Int32 cast turns it back into a small negative, so Abs gives
				// the distance.
				if (Math.Abs((Int32)(from.Red - oldRed)) <= 1 &&
					Math.Abs((Int32)(from.Green - oldGreen)) <= 1 &&
					Math.Abs((Int32)(from.Blue - oldBlue)) <= 1)
				{
					to.Red = newRed;
					to.Green = newGreen;
					to.Blue = newBlue;
					to.Alpha = newAlpha;
				}
				else
				{
					to.Red = from.Red;
					to.Green = from.Green;
					to.Blue = from.Blue;
					to.Alpha = from.Alpha;
				}
			}
		}

		/// <summary>
		/// Maps luminance linearly from darkColor at 0 to lightColor at MaxComponent. With max 255,
		/// light red 255 and dark red 0, gray 51 gives red 51. Alpha is copied.
		/// </summary>
		public void DuotoneMap(Pixel[] source, int sourceOffset, PixelConverter format, Pixel[] target, int targetOffset, int count, System.Drawing.Color lightColor, System.Drawing.Color darkColor)
		{
			Int32 end = count + sourceOffset;

			_ = format.RedMax;
			_ = format.GreenMax;
			_ = format.BlueMax;

			UInt32 max = format.MaxComponent();
			UInt32 lightRed = (lightColor.R * format.RedMax) / 255;
			UInt32 lightGreen = (lightColor.G * format.GreenMax) / 255;
			UInt32 lightBlue = (lightColor.B * format.BlueMax) / 255;
			UInt32 darkRed = (darkColor.R * format.RedMax) / 255;
			UInt32 darkGreen = (darkColor.G * format.GreenMax) / 255;
			UInt32 darkBlue = (darkColor.B * format.BlueMax) / 255;

			for (Int32 i = sourceOffset, j = targetOffset; i < end; i++, j++)
			{
				Pixel from = source[i];
				Pixel to = target[j];

				UInt32 gray = Luminance(from.Red, from.Green, from.Blue);

				to.Red = ((gray * lightRed) + ((max - gray) * darkRed)) / max;
				to.Green = ((gray * lightGreen) + ((max - gray) * darkGreen)) / max;
				to.Blue = ((gray * lightBlue) + ((max - gray) * darkBlue)) / max;
				to.Alpha = from.Alpha;
			}
		}

		/// <summary>
		/// The constructor is private, so this field is the shared object the effects call through
		/// PixelTransformer.Instance.
		/// </summary>
		internal static PixelTransformer Instance = new PixelTransformer();
	}
}
