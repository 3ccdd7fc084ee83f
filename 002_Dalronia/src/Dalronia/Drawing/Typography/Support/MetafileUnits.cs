/*
 * Helpers that scale integer units-per-inch values to points at 72 per inch and unpack a packed
 * integer into an sRGB color.
 */
namespace Dalronia.Drawing.Typography.Support
{
	public class MetafileUnits
	{
		public static double PointsPerInch = 72.0;

		public static double ScaleToPoints(int value, int unitsPerInch)
		{
			// For example, 720 at 1440 units per inch gives 36 points.
			double result = value;
			result /= (double)unitsPerInch;
			result *= PointsPerInch;
			return result;
		}

		public static Dalronia.Drawing.Colors.ColorValue CreateRgbColor(int rgb)
		{
			Dalronia.Drawing.Colors.ColorValue result = new Dalronia.Drawing.Colors.ColorValue(Dalronia.Drawing.Colors.SRgbColorSpace.Instance, new double[] { (double)(rgb % 256) / 256.0, (double)((rgb >> 8) % 256) / 256.0, (double)((rgb >> 16) % 256) / 256.0 });
			return result;
		}
	}
}
