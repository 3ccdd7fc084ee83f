/*
 * Converts a color value to three components on ColorPalette.Instance, based on the type of the
 * color's own space, and turns the result into a System.Drawing.Color. DeviceRgb colors pass
 * through unchanged. CalGray and DeviceCmyk colors are rebuilt as new values. Any other space type
 * throws NotImplementedException.
 */
using System;
using System.Drawing;
using Dalronia.Diagnostics;

namespace Dalronia.Drawing.Colors
{
    /// <summary>
    /// Преобразует цвет из одного цветового пространства, в другое
    /// </summary>
    internal class DeviceGrayConverter : ColorConverterBase
    {
        public override ColorValue Convert(ColorValue color)
        {
            var res = color.ColorSpace.Type;
            switch (res)
            {
                case ColorSpaceType.DeviceRgb:
                    return color;

                // The single gray component is copied into all three output components, so 0.4
                // becomes (0.4, 0.4, 0.4).
                case ColorSpaceType.CalGray:
                    return new ColorValue(ColorPalette.Instance, new double[]{
                        color.Components[0],
                        color.Components[0],
                        color.Components[0]});

                // Each output component is one minus the ink plus black, capped at 1. For example,
                // cyan 0.2 with k 0.3 gives 0.5, while cyan 0.9 with k 0.3 clamps to 0.
                case ColorSpaceType.DeviceCmyk:
                    double k = color.Components[3];
                    return new ColorValue(ColorPalette.Instance, new double[]{
                        1d - Math.Min(1, color.Components[0] + k),
                        1d - Math.Min(1, color.Components[1] + k),
                        1d - Math.Min(1, color.Components[2] + k)});

                default:
                    throw new NotImplementedException();
            }
        }

        public Color ToSystemColor(ColorValue color)
        {
            var newColor = Convert(color);

            // Components are scaled to 0–255 and truncated rather than rounded, so 0.5 gives 127.
            return Color.FromArgb((int)(newColor.Alpha * 255), (int)(newColor.Components[0] * 255),
                (int)(newColor.Components[1] * 255), (int)(newColor.Components[2] * 255));
        }
    }
}
