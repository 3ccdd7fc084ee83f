/*
 * Represents sRGB as a three-component additive space with a shared instance, and converts between
 * RGB and hue, saturation and luminosity. Darken and Lighten call ToHsl, change only the
 * luminosity, and rebuild the color through FromHsl with the same alpha. Every instance equals
 * every other and all of them share one constant hash.
 */
using System;

namespace Dalronia.Drawing.Colors
{
    internal class SRgbColorSpace : ColorSpace
    {
        private static readonly SRgbColorSpace instance = new SRgbColorSpace();

        public SRgbColorSpace()
            : base(new double[0])
        {
        }

        public static SRgbColorSpace Instance
        {
            get { return instance; }
        }

        public override NamedColor Type
        {
            get { return NamedColor.Srgb; }
        }

        public override int ComponentCount
        {
            get { return 3; }
        }

        public override bool IsAdditive
        {
            get { return true; }
        }

        /// <summary>
        /// Hue is split into six equal sixths. Each sixth gives a pure color with one channel at 1,
        /// one at 0 and one ramping between them. The two channels below 1 are then pulled toward 1
        /// by (1 - saturation).
        /// </summary>
        public ColorValue FromHsl(double hue, double saturation, double luminosity, double alpha)
        {
            double r;
            double g;
            double b;
            if (hue < 1.0 / 6) {
                r = 1; g = 6 * hue; b = 0;
                g = g * saturation + 1 - saturation;
                b = b * saturation + 1 - saturation;
            } else if (hue < 2.0 / 6) {
                r = 1 - 6 * (hue - 1.0 / 6); g = 1; b = 0;
                r = r * saturation + 1 - saturation;
                b = b * saturation + 1 - saturation;
            } else if (hue < 3.0 / 6) {
                r = 0; g = 1; b = 6 * (hue - 2.0 / 6);
                r = r * saturation + 1 - saturation;
                b = b * saturation + 1 - saturation;
            } else if (hue < 4.0 / 6) {
                r = 0; g = 1 - 6 * (hue - 3.0 / 6); b = 1;
                r = r * saturation + 1 - saturation;
                g = g * saturation + 1 - saturation;
            } else if (hue < 5.0 / 6) {
                r = 6 * (hue - 4.0 / 6); g = 0; b = 1;
                r = r * saturation + 1 - saturation;
                g = g * saturation + 1 - saturation;
            } else {
                r = 1; g = 0; b = 1 - 6 * (hue - 5.0 / 6);
                g = g * saturation + 1 - saturation;
                b = b * saturation + 1 - saturation;
            }
            // Luminance uses the weights 0.30, 0.59 and 0.11. A pure hue always has one channel at
            // 1, so ln is at least 0.11 and the division is defined.
            double ln = 0.30 * r + 0.59 * g + 0.11 * b;
            double d = luminosity / ln;
            // Darker targets scale every channel down. For hue 0, saturation 1 and luminosity
            // 0.15, ln is 0.30 and d is 0.5, so the result is (0.5, 0, 0).
            if (d <= 1)
                return new ColorValue(alpha, Instance, new double[] { r * d, g * d, b * d });
            if (luminosity == 1)
                return new ColorValue(alpha, Instance, new double[] { 1, 1, 1 });
            // Brighter targets blend toward white. With luminosity 0.65 on the same red, d is 0.35
            // / 0.70 = 0.5, which gives (1, 0.5, 0.5) with luminance 0.65.
            d = (1 - luminosity) / (1 - ln);
            return new ColorValue(alpha, Instance, new double[] { 1 - d * (1 - r), 1 - d * (1 - g), 1 - d * (1 - b) });
        }

        /// <summary>
        /// Reverses FromHsl. Black returns all zeros. Otherwise the channels are scaled so the
        /// largest is 1, and saturation is the largest remaining shortfall from 1; a saturation of
        /// 0 yields hue 0.
        /// </summary>
        public void ToHsl(ColorValue color, out double hue, out double saturation, out double luminosity)
        {
            double r = color.Components[0];
            double g = color.Components[1];
            double b = color.Components[2];

            luminosity = 0.30 * r + 0.59 * g + 0.11 * b;
            if (luminosity == 0) {
                hue = saturation = luminosity = 0;
                return;
            }

            var max = Math.Max(r, Math.Max(g, b));
            r /= max;
            g /= max;
            b /= max;
            double cr = 1 - r;
            double cg = 1 - g;
            double cb = 1 - b;
            saturation = Math.Max(cr, Math.Max(cg, cb));
            if (saturation == 0) {
                hue = 0;
                return;
            }
            // Dividing the shortfalls by saturation makes the smallest channel exactly 0. With one
            // channel at 1 and another at 0, the branches below can pick the sixth of the hue
            // circle. For example, (1, 0.5, 0.5) becomes (1, 0, 0), which gives hue 0.
            cr /= saturation;
            cg /= saturation;
            cb /= saturation;
            r = 1 - cr;
            g = 1 - cg;
            b = 1 - cb;

            if (r == 1) {
                if (b == 0) {
                    hue = (g) / 6;
                } else {
                    hue = 1 - (b) / 6;
                }
            } else if (r == 0) {
                if (g == 1) {
                    hue = (2 + b) / 6;
                } else {
                    hue = (4 - g) / 6;
                }
            } else {
                if (b == 0) {
                    hue = (2 - r) / 6;
                } else {
                    hue = (4 + r) / 6;
                }
            }
        }

        public override ColorValue Darken(ColorValue color)
        {
            double h, s, br;
            ToHsl(color, out h, out s, out br);
            // Halves the luminosity, so 0.6 becomes 0.3.
            return FromHsl(h, s, br / 2, color.Alpha);
        }

        public override ColorValue Lighten(ColorValue color)
        {
            double h, s, br;
            ToHsl(color, out h, out s, out br);
            // Halves the distance to white, so 0.6 becomes 0.8.
            return FromHsl(h, s, 1 - (1 - br) / 2, color.Alpha);
        }

        public override int GetHashCode()
        {
            return 22249988;
        }

        public override string ToString()
        {
            return "sRGB";
        }

        public override bool Equals(ColorSpace other)
        {
            return !ReferenceEquals(other as SRgbColorSpace, null);
        }
    }
}
