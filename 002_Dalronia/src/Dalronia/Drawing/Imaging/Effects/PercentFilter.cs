/*
 * Changes contrast by a percentage. The adjustment itself always runs on 32bpp ARGB pixels, and
 * scratch buffers are used for conversion when the source or target has another format.
 */
using System;
using Dalronia.Drawing.Imaging.Formats;

namespace Dalronia.Drawing.Imaging.Effects
{
    public class PercentFilter : PixelEffect
    {
		readonly int percent;
		public PercentFilter(int percent) : base(2)
		{
			// 0 is allowed; anything outside -100..100 is rejected here, before Process can run.
			if (percent < -100 || percent > 100)
				throw new ArgumentException("Percent value should be from -100 to +100");

			this.percent = percent;
		}

		public override void Process(Pixel[] source, int sourceOffset, PixelConverter sourceFormat, Pixel[] target, int targetOffset, PixelConverter targetFormat, int count, Pixel[][] buffers)
		{
			// There are four cases. If both formats are ARGB, the adjustment writes straight into
			// the target. If only the target differs, it adjusts into buffer 0 and converts out.
			// If only the source differs, it converts into buffer 0 and adjusts into the target.
			// If neither is ARGB, it converts into buffer 0, adjusts into buffer 1 and converts
			// out, which needs two buffers.
			PixelConverter def = Format32bppArgb.Instance;

			if(sourceFormat == def) {
				if(targetFormat == def) {
					PixelTransformer.Instance.AdjustContrast(source, sourceOffset, def, target, targetOffset, count, percent);
				} else {
					EnsureBuffer(1, count, ref buffers);

					PixelTransformer.Instance.AdjustContrast(source, sourceOffset, def, buffers[0], 0, count, percent);

					targetFormat.Transfer.FromArgb(buffers[0], 0, def, target, targetOffset, targetFormat, count);
				}
			} else {
				if(targetFormat == def) {
					PixelEffect.EnsureBuffer(1, count, ref buffers);

					sourceFormat.Transfer.ConvertScaled(source, sourceOffset, sourceFormat, buffers[0], 0, def, count);

					PixelTransformer.Instance.AdjustContrast(buffers[0], 0, def, target, targetOffset, count, percent);
				} else {
					EnsureBuffer(2, count, ref buffers);

					sourceFormat.Transfer.ConvertScaled(source, sourceOffset, sourceFormat, buffers[0], 0, def, count);

					PixelTransformer.Instance.AdjustContrast(buffers[0], 0, def, buffers[1], 0, count, percent);

					targetFormat.Transfer.FromArgb(buffers[1], 0, def, target, targetOffset, targetFormat, count);
				}
			}
		}
    }
}
