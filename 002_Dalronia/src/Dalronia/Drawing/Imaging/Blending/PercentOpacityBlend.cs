/*
 * Runs ArgbConverter's AdjustContrast step with a fixed percent over count pixels, routing through
 * 32bpp ARGB. Process compares each format with the Format32bppArgb singleton to decide how many
 * scratch rows EnsureBuffers must supply: zero when both are ARGB, one when a single side differs,
 * two when both do. Scratch rows are always read and written from index 0.
 */
using System;
using Dalronia.Drawing.Pixels;
using Dalronia.Drawing.Pixels.Formats;

namespace Dalronia.Drawing.Imaging.Blending
{
	using Pixel = Dalronia.Drawing.Pixels.Pixel;
	internal class PercentOpacityBlend : BlendFilter
	{
		/// <summary>
		/// The percent is range-checked to -100..100 in the constructor and passed as is to every
		/// AdjustContrast call.
		/// </summary>
		private readonly int percent;

		public PercentOpacityBlend(int percent) : base(2)
		{
			// Both bounds are inclusive: -100 and 100 are accepted, while -101 or 101 throws
			// ArgumentException.
			if (percent < -100 || percent > 100)
			{
				throw new ArgumentException("Percent value should be from -100 to +100");
			}
			this.percent = percent;
		}

		public override void Process(Pixel[] source, int sourceOffset, PixelFormatBase sourceFormat, Pixel[] destination, int destinationOffset, PixelFormatBase destinationFormat, int count, Pixel[][] buffers)
		{
			PixelFormatBase format32bppArgb = Format32bppArgb.Instance;
			if (sourceFormat == format32bppArgb)
			{
				if (destinationFormat == format32bppArgb)
				{
					ArgbConverter.Instance.AdjustContrast(source, sourceOffset, format32bppArgb, destination, destinationOffset, count, percent);
					return;
				}
				EnsureBuffers(1, count, ref buffers);
				ArgbConverter.Instance.AdjustContrast(source, sourceOffset, format32bppArgb, buffers[0], 0, count, percent);
				destinationFormat.Converter.FromArgb(buffers[0], 0, format32bppArgb, destination, destinationOffset, destinationFormat, count);
				return;
			}
			// The source is not ARGB but the destination is, so one scratch row receives the
			// decoded pixels and AdjustContrast writes directly to the destination.
			if (destinationFormat == format32bppArgb)
			{
				EnsureBuffers(1, count, ref buffers);
				sourceFormat.Converter.DecodeToArgb(source, sourceOffset, sourceFormat, buffers[0], 0, format32bppArgb, count);
				ArgbConverter.Instance.AdjustContrast(buffers[0], 0, format32bppArgb, destination, destinationOffset, count, percent);
				return;
			}
			// Two scratch rows are used so that the contrast step never reads and writes the same
			// row.
			EnsureBuffers(2, count, ref buffers);
			sourceFormat.Converter.DecodeToArgb(source, sourceOffset, sourceFormat, buffers[0], 0, format32bppArgb, count);
			ArgbConverter.Instance.AdjustContrast(buffers[0], 0, format32bppArgb, buffers[1], 0, count, percent);
			destinationFormat.Converter.FromArgb(buffers[1], 0, format32bppArgb, destination, destinationOffset, destinationFormat, count);
		}
	}
}
