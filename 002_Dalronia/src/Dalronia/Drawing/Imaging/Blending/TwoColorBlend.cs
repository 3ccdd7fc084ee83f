/*
 * Runs ArgbConverter.ReplaceColor with two fixed colors over a run of pixels. It follows the same
 * four-way layout as the percent filter: it works directly when both formats are ARGB, and
 * otherwise decodes into or encodes out of scratch buffers around the call.
 */
using System.Drawing;
using Dalronia.Drawing.Pixels;
using Dalronia.Drawing.Pixels.Formats;

namespace Dalronia.Drawing.Imaging.Blending {
    using Pixel = Dalronia.Drawing.Pixels.Pixel;
    internal class TwoColorBlend : BlendFilter {
        /// <summary>
        /// Both colors are set once in the constructor and passed, first then second, to every
        /// ReplaceColor call.
        /// </summary>
        private readonly Color m_FirstColor;
        private readonly Color m_SecondColor;

        public TwoColorBlend(Color firstColor, Color secondColor)
            : base(2) {
            m_FirstColor = firstColor;
            m_SecondColor = secondColor;
        }

        public override void Process(Pixel[] source, int sourceIndex, PixelFormatBase sourceFormat, Pixel[] target, int targetIndex, PixelFormatBase targetFormat, int length, Pixel[][] buffers) {
            PixelFormatBase argb = Format32bppArgb.Instance;

            // Source is ARGB: replace straight into the target, or into buffer 0 followed by
            // FromArgb when the target uses another format.
            if (sourceFormat == argb) {
                if (targetFormat == argb) {
                    ArgbConverter.Instance.ReplaceColor(source, sourceIndex, argb, target, targetIndex, length, m_FirstColor, m_SecondColor);
                    return;
                }

                EnsureBuffers(1, length, ref buffers);
                ArgbConverter.Instance.ReplaceColor(source, sourceIndex, argb, buffers[0], 0, length, m_FirstColor, m_SecondColor);
                targetFormat.Converter.FromArgb(buffers[0], 0, argb, target, targetIndex, targetFormat, length);
                return;
            }

            // Only the target is ARGB: decode the source into buffer 0 first, then replace colors
            // straight into the target.
            if (targetFormat == argb) {
                EnsureBuffers(1, length, ref buffers);
                sourceFormat.Converter.DecodeToArgb(source, sourceIndex, sourceFormat, buffers[0], 0, argb, length);
                ArgbConverter.Instance.ReplaceColor(buffers[0], 0, argb, target, targetIndex, length, m_FirstColor, m_SecondColor);
                return;
            }

            // Neither side is ARGB, so two buffers are needed, one for the decoded input and one
            // for the processed output.
            EnsureBuffers(2, length, ref buffers);
            sourceFormat.Converter.DecodeToArgb(source, sourceIndex, sourceFormat, buffers[0], 0, argb, length);
            ArgbConverter.Instance.ReplaceColor(buffers[0], 0, argb, buffers[1], 0, length, m_FirstColor, m_SecondColor);
            targetFormat.Converter.FromArgb(buffers[1], 0, argb, target, targetIndex, targetFormat, length);
        }
    }
}
