/*
 * Converts runs of pixels between formats described by PixelConverter objects, scaling each colour
 * channel by the ratio of the two formats' maximum values. Each method first checks whether both
 * formats share one MaxComponent; if they do, it copies channels directly, and otherwise it
 * rescales with integer arithmetic, which truncates. Grey pixels keep their level in the Red
 * channel, so ToGrayscale writes Red and FromGrayscale reads it.
 */
namespace Dalronia.Drawing.Imaging.Formats
{
	internal class ArgbPixelConverter : PixelConverter2
	{
		/// <summary>
		/// This is the single instance; the private constructor tags it with ResampleMode.Argb.
		/// </summary>
		internal static ArgbPixelConverter Instance = new ArgbPixelConverter();
		private ArgbPixelConverter() : base(ResampleMode.Argb)
		{
		}
		/// <summary>
		/// Grey is a weighted sum of 30, 59 and 11 percent of red, green and blue. With equal
		/// maxima, (200,100,50) gives (6000+5900+550)/100 = 124. Alpha is set to the target's
		/// opaque maximum whatever the source alpha was.
		/// </summary>
		public override void ToGrayscale(Pixel[] source, int sourceIndex, PixelConverter sourceFormat, Pixel[] target, int targetIndex, PixelConverter targetFormat, int count)
		{
			uint max = targetFormat.MaxComponent();
			bool flag = max == sourceFormat.MaxComponent();
			uint alpha = targetFormat.OpaqueMax;
			int num = count + sourceIndex;
			if (flag)
			{
				int i = sourceIndex;
				int num2 = targetIndex;
				while (i < num)
				{
					Pixel pixel = source[i];
					Pixel pixel2 = target[num2];
					pixel2.Red = (30u * pixel.Red + 59u * pixel.Green + 11u * pixel.Blue) / 100u;
					pixel2.Alpha = alpha;
					i++;
					num2++;
				}
				return;
			}
			// When the source channels share one maximum, scaling is done once after weighting. At
			// source max 31 and target max 255, (31,31,31) gives 3100*255/3100 = 255.
			if (sourceFormat.RedMax == sourceFormat.GreenMax && sourceFormat.GreenMax == sourceFormat.BlueMax)
			{
				uint num3 = sourceFormat.RedMax * 100u;
				int j = sourceIndex;
				int num4 = targetIndex;
				while (j < num)
				{
					Pixel pixel3 = source[j];
					Pixel pixel4 = target[num4];
					pixel4.Red = (30u * pixel3.Red + 59u * pixel3.Green + 11u * pixel3.Blue) * max / num3;
					pixel4.Alpha = alpha;
					j++;
					num4++;
				}
				return;
			}
			int k = sourceIndex;
			int num5 = targetIndex;
			while (k < num)
			{
				Pixel pixel5 = source[k];
				Pixel pixel6 = target[num5];
				// With mixed channel maxima, each channel is scaled to the target maximum before
				// weighting, and every step truncates.
				pixel6.Red = (30u * (pixel5.Red * max / sourceFormat.RedMax) + 59u * (pixel5.Green * max / sourceFormat.GreenMax) + 11u * (pixel5.Blue * max / sourceFormat.BlueMax)) / 100u;
				pixel6.Alpha = alpha;
				k++;
				num5++;
			}
		}
		/// <summary>
		/// Copies the grey level from source Red into red, green and blue of the target, scaling
		/// from the source maximum; target alpha is left unchanged.
		/// </summary>
		public override void FromGrayscale(Pixel[] source, int sourceIndex, PixelConverter sourceFormat, Pixel[] target, int targetIndex, PixelConverter targetFormat, int count)
		{
			uint max = sourceFormat.MaxComponent();
			bool flag = max == targetFormat.MaxComponent();
			int num = count + sourceIndex;
			if (flag)
			{
				int i = targetIndex;
				for (int num2 = sourceIndex; num2 < num; num2++)
				{
					Pixel pixel = target[i];
					pixel.Red = (pixel.Green = (pixel.Blue = source[num2].Red));
					i++;
				}
				return;
			}
			if (targetFormat.RedMax == targetFormat.GreenMax && targetFormat.GreenMax == targetFormat.BlueMax)
			{
				uint redMax = targetFormat.RedMax;
				int j = targetIndex;
				for (int num3 = sourceIndex; num3 < num; num3++)
				{
					Pixel pixel2 = target[j];
					// For example, grey 128 from maximum 255 into channels with maximum 31 gives
					// 128*31/255 = 15.
					pixel2.Red = (pixel2.Green = (pixel2.Blue = source[num3].Red * redMax / max));
					j++;
				}
				return;
			}
			int k = targetIndex;
			for (int num4 = sourceIndex; num4 < num; num4++)
			{
				Pixel pixel = target[k];
				Pixel pixel2 = source[num4];
				pixel.Red = pixel2.Red * targetFormat.RedMax / max;
				pixel.Green = pixel2.Red * targetFormat.GreenMax / max;
				pixel.Blue = pixel2.Red * targetFormat.BlueMax / max;
				k++;
			}
		}
		/// <summary>
		/// Unlike the other methods, this loop is bounded by the target end index. Alpha becomes
		/// opaque, and when maxima differ, 200 from a 255 channel into a 31 channel gives 6200/255
		/// = 24.
		/// </summary>
		public override void ConvertScaled(Pixel[] source, int sourceIndex, PixelConverter sourceFormat, Pixel[] target, int targetIndex, PixelConverter targetFormat, int count)
		{
			int num = count + targetIndex;
			uint alpha = targetFormat.OpaqueMax;
			if (sourceFormat.MaxComponent() == targetFormat.MaxComponent())
			{
				int i = sourceIndex;
				for (int num2 = targetIndex; num2 < num; num2++)
				{
					Pixel pixel = source[i];
					Pixel pixel2 = target[num2];
					pixel2.Alpha = alpha;
					pixel2.Red = pixel.Red;
					pixel2.Green = pixel.Green;
					pixel2.Blue = pixel.Blue;
					i++;
				}
				return;
			}
			int j = sourceIndex;
			for (int num3 = targetIndex; num3 < num; num3++)
			{
				Pixel pixel3 = source[j];
				Pixel pixel4 = target[num3];
				pixel4.Alpha = alpha;
				pixel4.Red = pixel3.Red * targetFormat.RedMax / sourceFormat.RedMax;
				pixel4.Green = pixel3.Green * targetFormat.GreenMax / sourceFormat.GreenMax;
				pixel4.Blue = pixel3.Blue * targetFormat.BlueMax / sourceFormat.BlueMax;
				j++;
			}
		}
		/// <summary>
		/// Uses the same per-channel scaling as ConvertScaled, but the target alpha is not written.
		/// </summary>
		public override void FromArgb(Pixel[] source, int sourceIndex, PixelConverter sourceFormat, Pixel[] target, int targetIndex, PixelConverter targetFormat, int count)
		{
			int num = count + sourceIndex;
			if (targetFormat.MaxComponent() == sourceFormat.MaxComponent())
			{
				int i = targetIndex;
				for (int num2 = sourceIndex; num2 < num; num2++)
				{
					Pixel pixel = target[i];
					Pixel pixel2 = source[num2];
					pixel.Red = pixel2.Red;
					pixel.Green = pixel2.Green;
					pixel.Blue = pixel2.Blue;
					i++;
				}
				return;
			}
			int j = targetIndex;
			for (int num3 = sourceIndex; num3 < num; num3++)
			{
				Pixel pixel3 = target[j];
				Pixel pixel4 = source[num3];
				pixel3.Red = pixel4.Red * targetFormat.RedMax / sourceFormat.RedMax;
				pixel3.Green = pixel4.Green * targetFormat.GreenMax / sourceFormat.GreenMax;
				pixel3.Blue = pixel4.Blue * targetFormat.BlueMax / sourceFormat.BlueMax;
				j++;
			}
		}
	}
}
