/*
 * Recolours a run of pixels with two colours by calling PixelTransformer.ReplaceColor, which works
 * on 32bpp ARGB data. Process picks one of four routes depending on whether the source and target
 * converters are the ARGB singleton. It converts into and out of scratch rows from EnsureBuffer,
 * so the colour step always sees ARGB pixels.
 */
using System.Drawing;
namespace Dalronia.Drawing.Imaging.Effects
{
	public class DuotoneEffect : PixelEffect
	{
		private readonly System.Drawing.Color firstColor;
		private readonly System.Drawing.Color secondColor;
		/// <summary>
		/// Passing 2 to the base sets InputCount; the two colours are stored unchanged and handed
		/// to every ReplaceColor call.
		/// </summary>
		public DuotoneEffect(System.Drawing.Color firstColor, System.Drawing.Color secondColor) : base(2)
		{
			this.firstColor = firstColor;
			this.secondColor = secondColor;
		}
		public override void Process(Pixel[] source, int sourceIndex, PixelConverter sourceFormat, Pixel[] target, int targetIndex, PixelConverter targetFormat, int count, Pixel[][] buffers)
		{
			PixelConverter argb = Dalronia.Drawing.Imaging.Formats.Format32bppArgb.Instance;
			// Formats are matched by reference, so only the Format32bppArgb.Instance object itself
			// skips conversion.
			if (object.ReferenceEquals(sourceFormat, argb))
			{
				if (object.ReferenceEquals(targetFormat, argb))
				{
					Dalronia.Drawing.Imaging.Formats.PixelTransformer.Instance.ReplaceColor(source, sourceIndex, argb, target, targetIndex, count, this.firstColor, this.secondColor);
					return;
				}
				// Only the target needs conversion, so one scratch row holds the recoloured ARGB
				// pixels before FromArgb writes them out.
				Dalronia.Drawing.Imaging.PixelEffect.EnsureBuffer(1, count, ref buffers);
				Dalronia.Drawing.Imaging.Formats.PixelTransformer.Instance.ReplaceColor(source, sourceIndex, argb, buffers[0], 0, count, this.firstColor, this.secondColor);
				targetFormat.Transfer.FromArgb(buffers[0], 0, argb, target, targetIndex, targetFormat, count);
				return;
			}
			else
			{
				if (object.ReferenceEquals(targetFormat, argb))
				{
					Dalronia.Drawing.Imaging.PixelEffect.EnsureBuffer(1, count, ref buffers);
					sourceFormat.Transfer.ConvertScaled(source, sourceIndex, sourceFormat, buffers[0], 0, argb, count);
					Dalronia.Drawing.Imaging.Formats.PixelTransformer.Instance.ReplaceColor(buffers[0], 0, argb, target, targetIndex, count, this.firstColor, this.secondColor);
					return;
				}
				// When neither side is ARGB, the source converts into row 0, the colours are
				// replaced into row 1, and row 1 converts out to the target. Two rows of count
				// pixels are therefore needed.
				Dalronia.Drawing.Imaging.PixelEffect.EnsureBuffer(2, count, ref buffers);
				sourceFormat.Transfer.ConvertScaled(source, sourceIndex, sourceFormat, buffers[0], 0, argb, count);
				Dalronia.Drawing.Imaging.Formats.PixelTransformer.Instance.ReplaceColor(buffers[0], 0, argb, buffers[1], 0, count, this.firstColor, this.secondColor);
				targetFormat.Transfer.FromArgb(buffers[1], 0, argb, target, targetIndex, targetFormat, count);
				return;
			}
		}
	}
}
