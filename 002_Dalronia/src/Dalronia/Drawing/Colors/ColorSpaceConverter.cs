/*
 * Converts color values from a few source spaces into sRGB, then into a System.Drawing.Color with
 * 8-bit channels. ToSystemColor runs Convert first, so it fails for any space that Convert does
 * not handle.
 */
using System;

namespace Dalronia.Drawing.Colors
{
    internal class ColorSpaceConverter : ColorConverter
    {
        public override ColorValue Convert(ColorValue color)
        {
            ColorSpace3 inType = color.ColorSpace.Type;
            switch (inType) {
                // Gradient values pass through unchanged, and any space not listed here throws
                // NotImplementedException.
                case ColorSpace3.Gradient:
                    return color;
                case ColorSpace3.CalGray:
                    return new ColorValue(SRgbColorSpace.Instance, new double[] { color.Components[0], color.Components[0], color.Components[0] });
                // Components[3] is added to each of the first three channels before they are
                // inverted. For example, 0.2 with 0.5 gives 1 - 0.7 = 0.3, and any sum at or above
                // 1 gives 0.
                case ColorSpace3.Stencil:
                    double alpha = color.Components[3];
                    return new ColorValue(SRgbColorSpace.Instance, new double[] {
                        1 - Math.Min(1, color.Components[0] + alpha),
                        1 - Math.Min(1, color.Components[1] + alpha),
                        1 - Math.Min(1, color.Components[2] + alpha) });
                default:
                    throw new NotImplementedException();
            }
        }

        public System.Drawing.Color ToSystemColor(ColorValue color)
        {
            ColorValue converted = Convert(color);
            // Each channel is scaled by 255 and truncated, so 0.999 gives 254.
            return System.Drawing.Color.FromArgb((int)(converted.Alpha * 255.0), (int)(converted.Components[0] * 255.0), (int)(converted.Components[1] * 255.0), (int)(converted.Components[2] * 255.0));
        }
    }
}
