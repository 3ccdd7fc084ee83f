/*
 * Grays a run of pixels by passing them through 32bpp ARGB, where PixelTransformer.Grayscale
 * works. It converts in and out through scratch buffers only as needed: none when both ends are
 * ARGB, one when just one end is, two otherwise.
 */
namespace Dalronia.Drawing.Imaging.Effects
{
	public class GrayscaleEffect : PixelEffect
	{
		public GrayscaleEffect()
			: base(2)
		{
		}

		public override void Process(Pixel[] source, int sourceOffset, PixelConverter sourceFormat, Pixel[] target, int targetOffset, PixelConverter targetFormat, int count, Pixel[][] buffers)
		{
			PixelConverter argb = Formats.Format32bppArgb.Instance;

#pragma warning disable IDE0031
			if (sourceFormat == argb)
			{
				if (targetFormat == argb)
					Formats.PixelTransformer.Instance.Grayscale(source, sourceOffset, argb, target, targetOffset, count);
				else
				{
					// The output must leave ARGB, so the gray result lands in buffers[0] first.
					EnsureBuffer(1, count, ref buffers);

					Formats.PixelTransformer.Instance.Grayscale(source, sourceOffset, argb, buffers[0], 0, count);
					targetFormat.Transfer.FromArgb(buffers[0], 0, argb, target, targetOffset, targetFormat, count);
				}

				return;
			}
#pragma warning restore IDE0031

			if (targetFormat == argb)
			{
				EnsureBuffer(1, count, ref buffers);

				sourceFormat.Transfer.ConvertScaled(source, sourceOffset, sourceFormat, buffers[0], 0, argb, count);
				Formats.PixelTransformer.Instance.Grayscale(buffers[0], 0, argb, target, targetOffset, count);
				return;
			}

			// When neither end is ARGB, buffers[0] holds the converted input and buffers[1] the
			// gray result before the final FromArgb.
			EnsureBuffer(2, count, ref buffers);

			sourceFormat.Transfer.ConvertScaled(source, sourceOffset, sourceFormat, buffers[0], 0, argb, count);
			Formats.PixelTransformer.Instance.Grayscale(buffers[0], 0, argb, buffers[1], 0, count);
			targetFormat.Transfer.FromArgb(buffers[1], 0, argb, target, targetOffset, targetFormat, count);
		}
	}
}
