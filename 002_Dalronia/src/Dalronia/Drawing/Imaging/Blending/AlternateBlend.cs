/*
 * Runs ArgbConverter's Sepia step over count pixels and converts through 32bpp ARGB when either
 * side is in another format. Process compares each format with the Format32bppArgb singleton and
 * picks one of four routes: Sepia straight into the destination, or through scratch rows from
 * EnsureBuffers. Those rows always start at index 0, and only source and destination use the
 * caller's offsets.
 */
using System;
using Dalronia.Drawing.Pixels;
using Dalronia.Drawing.Pixels.Formats;

namespace Dalronia.Drawing.Imaging.Blending
{
	using Pixel = Dalronia.Drawing.Pixels.Pixel;
	internal class AlternateBlend : BlendFilter
	{
		public AlternateBlend() : base(2)
		{
		}

		public override void Process(Pixel[] source, int sourceOffset, PixelFormatBase sourceFormat, Pixel[] destination, int destinationOffset, PixelFormatBase destinationFormat, int count, Pixel[][] buffers)
		{
			PixelFormatBase format32bppArgb = Format32bppArgb.Instance;
			if (sourceFormat == format32bppArgb)
			{
				if (destinationFormat == format32bppArgb)
				{
					ArgbConverter.Instance.Sepia(source, sourceOffset, format32bppArgb, destination, destinationOffset, count);
					return;
				}
				// Only the destination needs converting, so one scratch row holds the ARGB result
				// until FromArgb packs it. buffers is passed by ref so EnsureBuffers can hand back
				// a different array.
				EnsureBuffers(1, count, ref buffers);
				ArgbConverter.Instance.Sepia(source, sourceOffset, format32bppArgb, buffers[0], 0, count);
				destinationFormat.Converter.FromArgb(buffers[0], 0, format32bppArgb, destination, destinationOffset, destinationFormat, count);
				return;
			}
			if (destinationFormat == format32bppArgb)
			{
				EnsureBuffers(1, count, ref buffers);
				sourceFormat.Converter.DecodeToArgb(source, sourceOffset, sourceFormat, buffers[0], 0, format32bppArgb, count);
				ArgbConverter.Instance.Sepia(buffers[0], 0, format32bppArgb, destination, destinationOffset, count);
				return;
			}
			// When neither side is ARGB, buffers[0] holds the decoded source and buffers[1] holds
			// the Sepia output, so no step reads and writes the same row.
			EnsureBuffers(2, count, ref buffers);
			sourceFormat.Converter.DecodeToArgb(source, sourceOffset, sourceFormat, buffers[0], 0, format32bppArgb, count);
			ArgbConverter.Instance.Sepia(buffers[0], 0, format32bppArgb, buffers[1], 0, count);
			destinationFormat.Converter.FromArgb(buffers[1], 0, format32bppArgb, destination, destinationOffset, destinationFormat, count);
		}
	}
}
