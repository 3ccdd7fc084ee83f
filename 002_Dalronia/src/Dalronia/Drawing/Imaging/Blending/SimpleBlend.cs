/*
 * Runs ArgbConverter's Grayscale step over count pixels, converting through 32bpp ARGB as needed.
 * Process tests each format against the Format32bppArgb singleton. It either applies Grayscale
 * directly, or decodes into and encodes from scratch rows supplied by EnsureBuffers. buffers is
 * passed by ref, so those rows may come back as a different array.
 */
using System;
using Dalronia.Drawing.Pixels;
using Dalronia.Drawing.Pixels.Formats;

namespace Dalronia.Drawing.Imaging.Blending
{
	using Pixel = Dalronia.Drawing.Pixels.Pixel;
	internal class SimpleBlend : BlendFilter
	{
		public SimpleBlend() : base(2)
		{
		}

		public override void Process(Pixel[] source, int sourceOffset, PixelFormatBase sourceFormat, Pixel[] destination, int destinationOffset, PixelFormatBase destinationFormat, int count, Pixel[][] buffers)
		{
			PixelFormatBase format32bppArgb = Format32bppArgb.Instance;
			if (sourceFormat == format32bppArgb)
			{
				if (destinationFormat == format32bppArgb)
				{
					ArgbConverter.Instance.Grayscale(source, sourceOffset, format32bppArgb, destination, destinationOffset, count);
					return;
				}
				// The source is ARGB but the destination is not, so the Grayscale result goes to a
				// scratch row and FromArgb encodes it at destinationOffset.
				EnsureBuffers(1, count, ref buffers);
				ArgbConverter.Instance.Grayscale(source, sourceOffset, format32bppArgb, buffers[0], 0, count);
				destinationFormat.Converter.FromArgb(buffers[0], 0, format32bppArgb, destination, destinationOffset, destinationFormat, count);
				return;
			}
			if (destinationFormat == format32bppArgb)
			{
				EnsureBuffers(1, count, ref buffers);
				sourceFormat.Converter.DecodeToArgb(source, sourceOffset, sourceFormat, buffers[0], 0, format32bppArgb, count);
				ArgbConverter.Instance.Grayscale(buffers[0], 0, format32bppArgb, destination, destinationOffset, count);
				return;
			}
			// When neither format is ARGB, buffers[0] holds the decoded input and buffers[1] holds
			// the Grayscale output that FromArgb reads.
			EnsureBuffers(2, count, ref buffers);
			sourceFormat.Converter.DecodeToArgb(source, sourceOffset, sourceFormat, buffers[0], 0, format32bppArgb, count);
			ArgbConverter.Instance.Grayscale(buffers[0], 0, format32bppArgb, buffers[1], 0, count);
			destinationFormat.Converter.FromArgb(buffers[1], 0, format32bppArgb, destination, destinationOffset, destinationFormat, count);
		}
	}
}
