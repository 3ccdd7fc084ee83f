/*
 * Declares a color with a color space, components, alpha, opposite and complement colors, and
 * conversion to RGB.
 */
namespace Dalronia.Drawing.Colors
{
    interface IColor
    {
        IColorSpace ColorSpace { get;}
        double[] Components { get; }

        IColor Opposite { get; }
        IColor Complement { get; }

        RgbColor ToRgb();

        double Alpha { get; }

        bool Equals(IColor color);
    }

}
