/*
 * Static helpers that turn metafile values into drawing values: a unit-per-inch length into
 * points, and a packed integer into an sRGB colour.
 */
namespace Dalronia.Drawing.Metafiles.Utils
{
    internal class DrawingHelpers
    {
        public static double PointsPerInch = 72;
        /// <summary>
        /// Divides in double arithmetic, so no integer truncation happens: 720 units at 1440 per
        /// inch gives 0.5 * 72 = 36 points.
        /// </summary>
        public static double ToPoints(int value, int unitsPerInch)
        {
            double result = value;
            result /= unitsPerInch;

            result *= PointsPerInch;

            return result;
        }

        /// <summary>
        /// The low byte becomes the first channel, the next byte the second and the third byte the
        /// third, each divided by 256. For example, 0x0080FF gives 255/256, 128/256 = 0.5 and 0.
        /// Alpha is left for callers to set.
        /// </summary>
        public static Dalronia.Drawing.Colors.ColorValue CreateColor(int color)
        {
            Dalronia.Drawing.Colors.ColorValue result = new Dalronia.Drawing.Colors.ColorValue(
                Dalronia.Drawing.Colors.SRgbColorSpace.Instance,
                new double[] { (color % 256) / 256.0, ((color >> 8) % 256) / 256.0, ((color >> 16) % 256) / 256.0 });

            return result;
        }
    }
}
