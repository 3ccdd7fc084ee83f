/*
 * Converts spans between RGB-style components and HSV in integer arithmetic, writing into existing
 * destination Pixel objects. DecodeToArgb treats hue as degrees, picks a 60-degree sector, and
 * builds the p, q and t levels. FromArgb takes value from the largest channel, saturation from the
 * spread over it, and hue from ComputeHue. SetHueSaturation and AdjustValue edit HSV pixels
 * directly and keep alpha.
 */
using System;
using Dalronia.Drawing.Pixels;

namespace Dalronia.Drawing.Imaging.HueModels
{
	using Pixel = Dalronia.Drawing.Pixels.Pixel;
	using PixelConverter = Dalronia.Drawing.Pixels.PixelConverter;
	internal class HsvConverter : PixelConverter
	{
		internal static HsvConverter Instance = new HsvConverter();

		private HsvConverter() : base(PixelFormat2.Hsv)
		{
		}

		public override void DecodeToArgb(Pixel[] source, int sourceOffset, PixelFormatBase sourceFormat, Pixel[] destination, int destinationOffset, PixelFormatBase destinationFormat, int count)
		{
			int end = count + destinationOffset;
			int sourceIndex = sourceOffset;
			int destinationIndex;
			Pixel target;
			uint saturationScale;
			uint valueScale;
			uint hue;
			uint saturation;
			uint value;
			uint p;
			uint q;
			uint t;
			uint scale;
			for (destinationIndex = destinationOffset; destinationIndex < end; destinationIndex++)
			{
				Pixel color = source[sourceIndex];
				target = destination[destinationIndex];
				saturationScale = sourceFormat.GreenBits;
				valueScale = sourceFormat.BlueBits;
				hue = color.Component1;
				saturation = color.Component2;
				value = color.Component3;
				// p, q and t carry saturationScale as an extra factor, so nothing is lost until
				// the final divide by scale. Saturation must not exceed saturationScale, or the
				// unsigned differences wrap.
				p = value * (saturationScale - saturation);
				q = value * (60 * saturationScale - hue % 60 * saturation) / 60;
				// hue % 60 is the position inside the sector: across it, q falls and t rises.
				t = value * (60 * saturationScale - (60 - hue % 60) * saturation) / 60;
				scale = valueScale * saturationScale;
				// Worked case with scales of 100, hue 30, saturation 100 and value 100, into
				// 255-range channels: sector 0, p 0, t 5000 and scale 10000. That gives red 255,
				// green 5000*255/10000 = 127 and blue 0.
				switch (color.Component1 / 60 % 6)
				{
				case 0:
					target.Component1 = value * destinationFormat.RedBits / valueScale;
					target.Component2 = t * destinationFormat.GreenBits / scale;
					target.Component3 = p * destinationFormat.BlueBits / scale;
					break;
				case 1:
					target.Component1 = q * destinationFormat.RedBits / scale;
					target.Component2 = value * destinationFormat.GreenBits / valueScale;
					target.Component3 = p * destinationFormat.BlueBits / scale;
					break;
				case 2:
					target.Component1 = p * destinationFormat.RedBits / scale;
					target.Component2 = value * destinationFormat.GreenBits / valueScale;
					target.Component3 = t * destinationFormat.BlueBits / scale;
					break;
				case 3:
					target.Component1 = p * destinationFormat.RedBits / scale;
					target.Component2 = q * destinationFormat.GreenBits / scale;
					target.Component3 = value * destinationFormat.BlueBits / valueScale;
					break;
				case 4:
					target.Component1 = t * destinationFormat.RedBits / scale;
					target.Component2 = p * destinationFormat.GreenBits / scale;
					target.Component3 = value * destinationFormat.BlueBits / valueScale;
					break;
				case 5:
					target.Component1 = value * destinationFormat.RedBits / valueScale;
					target.Component2 = p * destinationFormat.GreenBits / scale;
					target.Component3 = q * destinationFormat.BlueBits / scale;
					break;
				}
				target.Alpha = color.Alpha;
				sourceIndex++;
			}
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
				uint valueScale = destinationFormat.BlueBits;
				uint channelMax = sourceFormat.RedBits;
				uint delta = max - min;
				// Alpha is multiplied by the source mask and divided by the destination mask.
				target.Alpha = color.Alpha * sourceFormat.ColorMask / destinationFormat.ColorMask;
				target.Component1 = ComputeHue(red, green, blue);
				// Black (max 0) gets saturation 0, which avoids dividing by zero. Orange 255,128,0
				// with channelMax 255 and scales of 100 gives saturation 100, value 100 and hue
				// 7680/255 = 30.
				target.Component2 = ((max != 0) ? (saturationScale * delta / max) : 0);
				target.Component3 = (max * valueScale / channelMax);
				destinationIndex++;
			}
		}

		public uint ComputeHue(uint red, uint green, uint blue)
		{
			// Gray returns 0 here, before delta could be zero in a division.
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
				// Negative unsigned differences wrap, and the int cast turns the wrapped product
				// back into the signed value. For example, 255,0,255 gives -60, which becomes 300
				// after adding 360.
				hue = (int)(60 * (green - blue)) / delta;
			}
			else
			{
				if (green == max)
				{
					hue = 120 + (int)(60 * (blue - red)) / delta;
				}
				else
				{
					// max is always one of the three channels, so this test is true whenever it is
					// reached.
					if (blue == max)
					{
						hue = 240 + (int)(60 * (red - green)) / delta;
					}
				}
			}
			if (hue < 0)
			{
				hue += 360;
			}
			return (uint)hue;
		}

		public void SetHueSaturation(Pixel[] source, int sourceOffset, PixelFormatBase format, Pixel[] destination, int destinationOffset, int count)
		{
			int end = count + sourceOffset;
			int sourceIndex = sourceOffset;
			int destinationIndex = destinationOffset;
			while (sourceIndex < end)
			{
				Pixel from = source[sourceIndex];
				Pixel to = destination[destinationIndex];
				// Every output pixel gets hue 30 and saturation 15 regardless of its input; only
				// value and alpha come from the source.
				to.Component1 = 30u;
				to.Component2 = 15u;
				to.Component3 = from.Component3;
				to.Alpha = from.Alpha;
				sourceIndex++;
				destinationIndex++;
			}
		}

		public void AdjustValue(Pixel[] source, int sourceOffset, PixelFormatBase format, Pixel[] destination, int destinationOffset, int count, int percent)
		{
			int end = count + sourceOffset;
			int sourceIndex = sourceOffset;
			int destinationIndex = destinationOffset;
			while (sourceIndex < end)
			{
				Pixel from = source[sourceIndex];
				Pixel to = destination[destinationIndex];
				to.Component1 = from.Component1;
				to.Component2 = from.Component2;
				// The product is computed in long so it cannot overflow uint, and the result is
				// capped at format.BlueBits. With BlueBits 100, a value of 80 at +50 percent gives
				// 120, which is capped to 100, while -100 percent gives 0.
				to.Component3 = Math.Min(format.BlueBits, (uint)((long)from.Component3 * (100 + percent) / 100L));
				to.Alpha = from.Alpha;
				sourceIndex++;
				destinationIndex++;
			}
		}
	}
}
