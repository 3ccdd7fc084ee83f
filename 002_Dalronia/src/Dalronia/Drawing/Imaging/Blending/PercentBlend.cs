/*
 * Applies ArgbConverter's percentage threshold to a run of pixels. ArgbConverter works on 32bpp
 * ARGB, so when a side uses another format its own converter translates into or out of ARGB around
 * the call.
 */
using System;
using Dalronia.Drawing.Pixels;
using Dalronia.Drawing.Pixels.Formats;

namespace Dalronia.Drawing.Imaging.Blending {
    using Pixel = Dalronia.Drawing.Pixels.Pixel;
    internal class PercentBlend : BlendFilter {
        private readonly int m_Percent;

        /// <summary>
        /// Rejects values outside 0 to 100 inclusive with an ArgumentException; the base receives a
        /// buffer count of 2, the most any path below uses.
        /// </summary>
        public PercentBlend(int percent)
            : base(2) {
            if (percent < 0 || percent > 100) {
                throw new ArgumentException("Percent value should be from 0 to +100");
            }
            m_Percent = percent;
        }

        /// <summary>
        /// Defaults to 50 percent.
        /// </summary>
        public PercentBlend()
            : base(2) {
            m_Percent = 50;
        }

        public override void Process(Pixel[] source, int sourceIndex, PixelFormatBase sourceFormat, Pixel[] target, int targetIndex, PixelFormatBase targetFormat, int length, Pixel[][] buffers) {
            PixelFormatBase argb = Format32bppArgb.Instance;

            // Comparing each side with the shared ARGB instance picks one of four paths, so
            // conversions and scratch buffers are used only for sides that are not ARGB.
            if (sourceFormat == argb) {
                if (targetFormat == argb) {
                    ArgbConverter.Instance.Threshold(source, sourceIndex, argb, target, targetIndex, length, m_Percent);
                    return;
                }

                // Only the source is ARGB: threshold into buffer 0, then encode that into the
                // target format.
                EnsureBuffers(1, length, ref buffers);
                ArgbConverter.Instance.Threshold(source, sourceIndex, argb, buffers[0], 0, length, m_Percent);
                targetFormat.Converter.FromArgb(buffers[0], 0, argb, target, targetIndex, targetFormat, length);
                return;
            }

            if (targetFormat == argb) {
                EnsureBuffers(1, length, ref buffers);
                sourceFormat.Converter.DecodeToArgb(source, sourceIndex, sourceFormat, buffers[0], 0, argb, length);
                ArgbConverter.Instance.Threshold(buffers[0], 0, argb, target, targetIndex, length, m_Percent);
                return;
            }

            // Neither side is ARGB: decode into buffer 0, threshold into buffer 1, then encode
            // buffer 1 into the target.
            EnsureBuffers(2, length, ref buffers);
            sourceFormat.Converter.DecodeToArgb(source, sourceIndex, sourceFormat, buffers[0], 0, argb, length);
            ArgbConverter.Instance.Threshold(buffers[0], 0, argb, buffers[1], 0, length, m_Percent);
            targetFormat.Converter.FromArgb(buffers[1], 0, argb, target, targetIndex, targetFormat, length);
        }
    }
}
