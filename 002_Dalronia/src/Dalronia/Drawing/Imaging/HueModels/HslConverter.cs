/*
 * Converts spans between RGB-style components and HSL, writing into existing destination Pixel
 * objects. DecodeToArgb first normalises hue, saturation and lightness by the source's RedBits,
 * GreenBits and BlueBits and builds low and high levels. It then samples HueToChannel at hue
 * offsets of plus a third, zero and minus a third. FromArgb goes the other way with integer math
 * and takes hue in degrees from ComputeHue.
 */
using System;
using Dalronia.Drawing.Pixels;

namespace Dalronia.Drawing.Imaging.HueModels
{
	using Pixel = Dalronia.Drawing.Pixels.Pixel;
	using PixelConverter = Dalronia.Drawing.Pixels.PixelConverter;
	internal class HslConverter : PixelConverter
	{
		public static HslConverter Instance = new HslConverter();

		private HslConverter() : base(PixelFormat2.Hsl)
		{
		}

		public override void DecodeToArgb(Pixel[] source, int sourceOffset, PixelFormatBase sourceFormat, Pixel[] destination, int destinationOffset, PixelFormatBase destinationFormat, int count)
		{
			// The loop bound is counted from destinationOffset, while sourceIndex advances on its
			// own, so each side covers count pixels.
			int end = count + destinationOffset;
			int sourceIndex = sourceOffset;
			int destinationIndex;
			for (destinationIndex = destinationOffset; destinationIndex < end; destinationIndex++)
			{
				Pixel color = source[sourceIndex];
				Pixel target = destination[destinationIndex];
				uint hueScale = sourceFormat.RedBits;
				uint saturationScale = sourceFormat.GreenBits;
				uint lightnessScale = sourceFormat.BlueBits;
				double hue = color.Component1 / (double)hueScale;
				double saturation = color.Component2 / (double)saturationScale;
				double lightness = color.Component3 / (double)lightnessScale;
				// Worked case with scales 360, 100 and 100: hue 0, saturation 100 and lightness 50
				// give high 1 and low 0. Red samples 1/3 (the plateau, so 1), while green 0 and
				// blue 2/3 both give low. The result is full red only.
				double high = (lightness < 0.5) ? (lightness * (1 + saturation)) : (lightness + saturation - lightness * saturation);
				double low = 2 * lightness - high;
				double redHue = hue + 0.3333333333333333;
				double greenHue = hue;
				double blueHue = hue - 0.3333333333333333;
				target.Component1 = (uint)(HueToChannel(redHue, low, high) * destinationFormat.RedBits);
				target.Component2 = (uint)(HueToChannel(greenHue, low, high) * destinationFormat.GreenBits);
				target.Component3 = (uint)(HueToChannel(blueHue, low, high) * destinationFormat.BlueBits);
				target.Alpha = color.Alpha;
				sourceIndex++;
			}
		}

		private static double HueToChannel(double hue, double low, double high)
		{
			// For hue in 0..1 the inputs span -1/3 to 4/3, so a single wrap in either direction
			// brings them back into 0..1.
			if (hue < 0.0)
			{
				hue += 1.0;
			}
			if (hue > 1.0)
			{
				hue -= 1.0;
			}
			if (hue < 0.16666666666666666)
			{
				return low + (high - low) * 6.0 * hue;
			}
			if (hue < 0.5)
			{
				return high;
			}
			if (hue < 0.6666666666666666)
			{
				return low + (high - low) * 6.0 * (0.6666666666666666 - hue);
			}
			return low;
		}

		public override void FromArgb(Pixel[] source, int sourceOffset, PixelFormatBase sourceFormat, Pixel[] destination, int destinationOffset, PixelFormatBase destinationFormat, int count)
		{
			int end = count + sourceOffset;
			int destinationIndex = destinationOffset;
			int sourceIndex;
			for (sourceIndex = sourceOffset; sourceIndex < end; sourceIndex++)
			{
				Pixel target = destination[destinationIndex];
				Pixel color = source[sourceIndex];
				uint red = color.Component1;
				uint green = color.Component2;
				uint blue = color.Component3;
				uint max = Math.Max(red, Math.Max(green, blue));
				uint min = Math.Min(red, Math.Min(green, blue));
				uint saturationScale = destinationFormat.GreenBits;
				uint lightnessScale = destinationFormat.BlueBits;
				uint channelMax = sourceFormat.RedBits;
				uint delta = max - min;
				uint sum = max + min;
				target.Alpha = color.Alpha * sourceFormat.ColorMask / destinationFormat.ColorMask;
				// Hue comes from ComputeHue in degrees, whatever the destination's RedBits is.
				target.Component1 = ComputeHue(red, green, blue);
				uint saturation = 0u;
				if (max != min)
				{
					// At or below half lightness the code uses delta/sum; above half it uses
					// delta/(2*channelMax - sum). For pure red 255,0,0 with channelMax 255, sum is
					// 255, so saturation is 255*100/255 = 100 and lightness is 255*100/510 = 50.
					if (sum <= channelMax)
					{
						saturation = delta * saturationScale / sum;
					}
					else
					{
						saturation = delta * saturationScale / (2 * channelMax - sum);
					}
				}
				target.Component2 = saturation;
				target.Component3 = (max + min) * lightnessScale / (2 * channelMax);
				destinationIndex++;
			}
		}

		public uint ComputeHue(uint red, uint green, uint blue)
		{
			if (red == green && green == blue)
			{
				return 0u;
			}
			uint max = Math.Max(red, Math.Max(green, blue));
			uint min = Math.Min(red, Math.Min(green, blue));
			int delta = (int)(max - min);
			int hue = 0;
			if (red == max)
			{
				// green - blue is unsigned and wraps when blue is larger, but casting the product
				// to int restores the sign. For example, 255,0,255 gives -15300/255 = -60, and
				// adding 360 makes it 300.
				hue = (int)(60 * (green - blue)) / delta;
			}
			else if (green == max)
			{
				hue = 120 + (int)(60 * (blue - red)) / delta;
			}
			else
			{
				hue = 240 + (int)(60 * (red - green)) / delta;
			}
			if (hue < 0)
			{
				hue += 360;
			}
			return (uint)hue;
		}

		public void CopyPixelsRange(Pixel[] source, int sourceOffset, PixelFormatBase format, Pixel[] destination, int destinationOffset, int count, int percent)
		{
			int end = count + sourceOffset;
			int sourceIndex = sourceOffset;
			int destinationIndex = destinationOffset;
			while (sourceIndex < end)
			{
				Pixel from = source[sourceIndex];
				Pixel to = destination[destinationIndex];
				// Values are copied field by field into the existing destination object, so source
				// and destination Pixels stay separate objects.
				to.Component1 = from.Component1;
				to.Component2 = from.Component2;
				to.Component3 = from.Component3;
				to.Alpha = from.Alpha;
				sourceIndex++;
				destinationIndex++;
			}
		}
	}
}
