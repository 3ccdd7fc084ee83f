/*
 * Copies a span of pixels between two formats and picks one of three paths by comparing the
 * formats' Converter objects. Formats with the same Converter get a field-by-field copy. A pair
 * where each side uses GrayscaleConverter or ArgbConverter gets direct per-channel rescaling. Any
 * other pair is decoded into 32-bit ARGB in buffers[0] and then encoded into the destination.
 * StageChain uses this stage to move pixels into and out of its working buffers.
 */
using System;
using Dalronia.Drawing.Pixels.Formats;

namespace Dalronia.Drawing.Pixels.Processing
{
    internal class FormatConvertStage : BlendFilter
    {
        public FormatConvertStage()
            : base(1)
        {
        }

        public override void Process(Pixel[] src, int srcOffset, PixelFormatBase srcFormat, Pixel[] dst, int dstOffset, PixelFormatBase dstFormat, int count, Pixel[][] buffers)
        {
            if (dstFormat.Converter == srcFormat.Converter)
            {
                // This path copies count pixels starting at srcOffset into the span starting at
                // dstOffset.
                for (int i = 0; i < count; i++)
                {
                    var d = dst[dstOffset + i];
                    var s = src[srcOffset + i];
                    d.Alpha = s.Alpha;
                    d.Component1 = s.Component1;
                    d.Component2 = s.Component2;
                    d.Component3 = s.Component3;
                    d.Padding = s.Padding;
                }
            }
            else
            {
                if (srcFormat.Converter == GrayscaleConverter.Instance || srcFormat.Converter == ArgbConverter.Instance)
                {
                    if (dstFormat.Converter == GrayscaleConverter.Instance || dstFormat.Converter == ArgbConverter.Instance)
                    {
                        for (int i = 0; i < count; i++)
                        {
                            var d = dst[dstOffset + i];
                            var s = src[srcOffset + i];
                            // A zero source ColorMask gives the destination's full alpha instead
                            // of dividing by zero, and each channel becomes 0 when either maximum
                            // is 0. For example, Format24bppRgb to Format16bppArgb1555 turns red
                            // 128 into 128*31/255 = 15.
                            d.Alpha = srcFormat.ColorMask == 0 ? dstFormat.ColorMask : s.Alpha * dstFormat.ColorMask / srcFormat.ColorMask;
                            d.Component1 = dstFormat.RedBits == 0 || srcFormat.RedBits == 0 ? 0 : s.Component1 * dstFormat.RedBits / srcFormat.RedBits;
                            d.Component2 = dstFormat.GreenBits == 0 || srcFormat.GreenBits == 0 ? 0 : s.Component2 * dstFormat.GreenBits / srcFormat.GreenBits;
                            d.Component3 = dstFormat.BlueBits == 0 || srcFormat.BlueBits == 0 ? 0 : s.Component3 * dstFormat.BlueBits / srcFormat.BlueBits;
                            // Padding is rescaled by the ratio of AlphaBits values, or set to 0
                            // when either is 0.
                            d.Padding = dstFormat.AlphaBits == 0 || srcFormat.AlphaBits == 0 ? 0 : s.Padding * dstFormat.AlphaBits / srcFormat.AlphaBits;
                        }
                        return;
                    }
                }
                // Other pairs pivot through 32-bit ARGB: the source converter fills buffers[0]
                // from offset 0, and the destination converter reads it back, so buffers[0] must
                // hold count pixels.
                PixelFormatBase tempPixelFormat = Format32bppArgb.Instance;

                BlendFilter.EnsureBuffers(1, count, ref buffers);

                srcFormat.Converter.DecodeToArgb(src, srcOffset, srcFormat, buffers[0], 0, tempPixelFormat, count);

                dstFormat.Converter.FromArgb(buffers[0], 0, tempPixelFormat, dst, dstOffset, dstFormat, count);
            }
        }
    }
}
