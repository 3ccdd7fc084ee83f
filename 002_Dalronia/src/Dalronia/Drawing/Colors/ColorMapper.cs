/*
 * Converts colour values in gray, CMYK, RGB or sRGB spaces to sRGB, and from there to a GDI+
 * Color. GetColor and ToColor both go through Convert, so any other colour space throws
 * NotImplementedException.
 */
using System;
using System.Drawing;
using ColorConverter2 = Dalronia.Drawing.Colors.ColorConverter;
namespace Dalronia.Drawing.Colors
{
    internal class ColorMapper : ColorConverter2
    {
        public override ColorValue Convert(ColorValue color)
        {
            NamedColor spaceType = color.ColorSpace.Type;
            switch (spaceType)
            {
                case NamedColor.Srgb:
                case NamedColor.Rgb:
                    return color;
                case NamedColor.Gray:
                    // Gray becomes equal red, green and blue, each taken from its single
                    // component.
                    return new ColorValue(SRgbColorSpace.Instance, new double[] {
                        color.Components[0],
                        color.Components[0],
                        color.Components[0] });
                case NamedColor.Cmyk:
                    // Each channel is 1 minus cyan, magenta or yellow plus black, floored at 0: C
                    // 0.2 and K 0.5 give red 0.3.
                    double black = color.Components[3];
                    return new ColorValue(SRgbColorSpace.Instance, new double[] {
                        1 - Math.Min(1, color.Components[0] + black),
                        1 - Math.Min(1, color.Components[1] + black),
                        1 - Math.Min(1, color.Components[2] + black) });
                default:
                    throw new NotImplementedException();
            }
        }

        /// <summary>The GDI+ colour of <paramref name="color"/> (the renderers' name of ToColor).</summary>
        public Color GetColor(ColorValue color)
        {
            return ToColor(color);
        }

        public Color ToColor(ColorValue color)
        {
            ColorValue rgb = Convert(color);
            // Each component is scaled by 255 and truncated, so 0.5 becomes 127, not 128.
            return Color.FromArgb((int)(rgb.Alpha * 255),
                (int)(rgb.Components[0] * 255),
                (int)(rgb.Components[1] * 255),
                (int)(rgb.Components[2] * 255));
        }
    }
}
