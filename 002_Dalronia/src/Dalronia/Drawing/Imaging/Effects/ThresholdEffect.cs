/*
 * Turns each pixel fully on or off by comparing its luminance with a percent level, passing pixels
 * through ARGB the same way the grayscale effect does. Pixels go direct when both formats are
 * ARGB, through one scratch buffer when only one is, and through two otherwise.
 */
using System;

namespace Dalronia.Drawing.Imaging.Effects
{
	public class ThresholdEffect : PixelEffect
	{


		private readonly Int32 percent;

		public ThresholdEffect(Int32 percent)
			: base(2)
		{
			// Bounds are inclusive, so 0 and 100 are accepted; any other value throws before the
			// field is set.
			if (percent < 0 || percent > 100)
			{
				throw new ArgumentException("Percent value should be from 0 to +100");
			}

			this.percent = percent;
		}

		/// <summary>
		/// Uses a 50 percent level, which is 127 for channels whose maximum is 255.
		/// </summary>
		public ThresholdEffect()
			: base(2)
		{
			percent = 50;
		}


		/// <summary>
		/// The percent passes unchanged to PixelTransformer.Threshold on every route.
		/// </summary>
		public override void Process(Pixel[] source, int sourceOffset, PixelConverter sourceFormat, Pixel[] target, int targetOffset, PixelConverter targetFormat, int count, Pixel[][] buffers)
		{
			PixelConverter argb = Formats.Format32bppArgb.Instance;

#pragma warning disable IDE0031
			if (sourceFormat == argb)
			{
				if (targetFormat == argb)
					Formats.PixelTransformer.Instance.Threshold(source, sourceOffset, argb, target, targetOffset, count, percent);
				else
				{
					EnsureBuffer(1, count, ref buffers);

					Formats.PixelTransformer.Instance.Threshold(source, sourceOffset, argb, buffers[0], 0, count, percent);
					targetFormat.Transfer.FromArgb(buffers[0], 0, argb, target, targetOffset, targetFormat, count);
				}

				return;
			}
#pragma warning restore IDE0031

			if (targetFormat == argb)
			{
				EnsureBuffer(1, count, ref buffers);

				sourceFormat.Transfer.ConvertScaled(source, sourceOffset, sourceFormat, buffers[0], 0, argb, count);
				Formats.PixelTransformer.Instance.Threshold(buffers[0], 0, argb, target, targetOffset, count, percent);
				return;
			}

			EnsureBuffer(2, count, ref buffers);

			sourceFormat.Transfer.ConvertScaled(source, sourceOffset, sourceFormat, buffers[0], 0, argb, count);
			Formats.PixelTransformer.Instance.Threshold(buffers[0], 0, argb, buffers[1], 0, count, percent);
			targetFormat.Transfer.FromArgb(buffers[1], 0, argb, target, targetOffset, targetFormat, count);
		}
	}
}
