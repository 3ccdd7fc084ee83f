/*
 * Runs ArgbConverter's Duotone step with two fixed colors over count pixels, converting through
 * 32bpp ARGB when needed. Process checks each format against the Format32bppArgb singleton. If
 * both match, Duotone writes straight to the destination. Otherwise the source is decoded into a
 * scratch row, the destination is encoded from one, or both, and each row starts at index 0.
 */
using System;
using System.Drawing;
using Dalronia.Drawing.Pixels;
using Dalronia.Drawing.Pixels.Formats;

namespace Dalronia.Drawing.Imaging.Blending
{
	using Pixel = Dalronia.Drawing.Pixels.Pixel;
	internal class ColorRangeBlend : BlendFilter
	{
		/// <summary>
		/// This is the first color passed to every Duotone call, and the two colors always go in
		/// this order. It is set once, in the constructor.
		/// </summary>
		private readonly Color firstColor;

		/// <summary>
		/// This is the second color passed to Duotone, after firstColor.
		/// </summary>
		private readonly Color secondColor;

		public ColorRangeBlend(Color firstColor, Color secondColor) : base(2)
		{
			this.firstColor = firstColor;
			this.secondColor = secondColor;
		}

		public override void Process(Pixel[] source, int sourceOffset, PixelFormatBase sourceFormat, Pixel[] destination, int destinationOffset, PixelFormatBase destinationFormat, int count, Pixel[][] buffers)
		{
			PixelFormatBase format32bppArgb = Format32bppArgb.Instance;
			if (sourceFormat == format32bppArgb)
			{
				if (destinationFormat == format32bppArgb)
				{
					ArgbConverter.Instance.Duotone(source, sourceOffset, format32bppArgb, destination, destinationOffset, count, firstColor, secondColor);
					return;
				}
				// The source is already ARGB, so Duotone writes into a scratch row that FromArgb
				// then encodes into the destination format at destinationOffset.
				EnsureBuffers(1, count, ref buffers);
				ArgbConverter.Instance.Duotone(source, sourceOffset, format32bppArgb, buffers[0], 0, count, firstColor, secondColor);
				destinationFormat.Converter.FromArgb(buffers[0], 0, format32bppArgb, destination, destinationOffset, destinationFormat, count);
				return;
			}
			if (destinationFormat == format32bppArgb)
			{
				EnsureBuffers(1, count, ref buffers);
				sourceFormat.Converter.DecodeToArgb(source, sourceOffset, sourceFormat, buffers[0], 0, format32bppArgb, count);
				ArgbConverter.Instance.Duotone(buffers[0], 0, format32bppArgb, destination, destinationOffset, count, firstColor, secondColor);
				return;
			}
			// Both sides need converting, so two separate scratch rows hold the decoded input and
			// the Duotone output, which keeps the effect's input and output apart.
			EnsureBuffers(2, count, ref buffers);
			sourceFormat.Converter.DecodeToArgb(source, sourceOffset, sourceFormat, buffers[0], 0, format32bppArgb, count);
			ArgbConverter.Instance.Duotone(buffers[0], 0, format32bppArgb, buffers[1], 0, count, firstColor, secondColor);
			destinationFormat.Converter.FromArgb(buffers[1], 0, format32bppArgb, destination, destinationOffset, destinationFormat, count);
		}
	}
}
