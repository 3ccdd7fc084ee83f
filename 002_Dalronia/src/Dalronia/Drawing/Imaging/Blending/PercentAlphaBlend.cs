/*
 * Runs ArgbConverter's AdjustBrightness step with a fixed percent over count pixels, going through
 * 32bpp ARGB. Process compares both formats with the Format32bppArgb singleton. If both match, the
 * step runs directly. If one side differs, a single scratch row from EnsureBuffers bridges the
 * conversion. If both differ, one row holds the decoded input and another holds the adjusted
 * output.
 */
using System;
using Dalronia.Drawing.Pixels;
using Dalronia.Drawing.Pixels.Formats;

namespace Dalronia.Drawing.Imaging.Blending
{
	using Pixel = Dalronia.Drawing.Pixels.Pixel;
	internal class PercentAlphaBlend : BlendFilter
	{
		/// <summary>
		/// The percent is checked to lie in -100..100 and is then handed unchanged to every
		/// AdjustBrightness call.
		/// </summary>
		private readonly int percent;

		public PercentAlphaBlend(int percent) : base(2)
		{
			// Accepts -100 through +100 inclusive. For example, 100 is stored, while 101 throws
			// ArgumentException before the field is set.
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
					ArgbConverter.Instance.AdjustBrightness(source, sourceOffset, format32bppArgb, destination, destinationOffset, count, percent);
					return;
				}
				EnsureBuffers(1, count, ref buffers);
				ArgbConverter.Instance.AdjustBrightness(source, sourceOffset, format32bppArgb, buffers[0], 0, count, percent);
				destinationFormat.Converter.FromArgb(buffers[0], 0, format32bppArgb, destination, destinationOffset, destinationFormat, count);
				return;
			}
			// The destination is ARGB here, so only the source is decoded into buffers[0] and
			// AdjustBrightness writes its result straight out.
			if (destinationFormat == format32bppArgb)
			{
				EnsureBuffers(1, count, ref buffers);
				sourceFormat.Converter.DecodeToArgb(source, sourceOffset, sourceFormat, buffers[0], 0, format32bppArgb, count);
				ArgbConverter.Instance.AdjustBrightness(buffers[0], 0, format32bppArgb, destination, destinationOffset, count, percent);
				return;
			}
			// With no ARGB side, decoding fills buffers[0], the adjustment fills buffers[1], and
			// FromArgb reads buffers[1]. The rows are distinct, so each step has its own input.
			EnsureBuffers(2, count, ref buffers);
			sourceFormat.Converter.DecodeToArgb(source, sourceOffset, sourceFormat, buffers[0], 0, format32bppArgb, count);
			ArgbConverter.Instance.AdjustBrightness(buffers[0], 0, format32bppArgb, buffers[1], 0, count, percent);
			destinationFormat.Converter.FromArgb(buffers[1], 0, format32bppArgb, destination, destinationOffset, destinationFormat, count);
		}
	}
}
