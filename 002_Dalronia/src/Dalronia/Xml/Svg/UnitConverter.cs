/*
 * Holds a 13 by 13 table of conversion factors indexed by AttributeKind values, built once by the
 * static constructor and shared by every instance. Column 0 is seeded with each kind's factor
 * against kind 0, and the other cells are derived from those as ratios. GetLength3 returns the
 * factor from a source kind to a target kind and handles the Relative2 kind through a percent
 * base.
 */
namespace Dalronia.Xml.Svg
{
	partial class UnitConverter: Dalronia.Xml.Attributes.IAttributeEvaluator
	{
		static UnitConverter()
		{
			// Every cell starts as NaN, so any pair the loops leave unfilled stays NaN, and
			// GetLength3 returns NaN for it.
			ConversionTable = Utils.CreateJaggedArray<double>(13, 13, double.NaN);
			// http://www.w3.org/TR/2005/WD-SVG11-20050215/refs.html#CSSUNIT
			ConversionTable[0][0] = 1.0;
			ConversionTable[1][0] = 3.8084719458435297;
			ConversionTable[2][0] = 3.808471945843529E+01;
			ConversionTable[3][0] = 1.3435442697836895E+00;
			ConversionTable[4][0] = 1.0;
			ConversionTable[5][0] = 9.6735187424425652E+01;
			ConversionTable[6][0] = 1.6122531237404274E+01;
			ConversionTable[7][0] = double.NaN;
			ConversionTable[9][0] = 1.0;
			ConversionTable[8][0] = 180.0 / 3.141592653589793;
			ConversionTable[10][0] = .9;
			ConversionTable[11][0] = double.NaN;
			ConversionTable[12][0] = double.NaN;

			// For rows 1 to 10, the diagonal is set to 1. Each cell with column > row becomes row
			// factor divided by column factor, but only when both indices are below 8 or both are
			// 8 or above. The mirror cell is always set to the reciprocal, so a pair that
			// straddles 8 stays NaN both ways. Indices 11 and 12 are left out of these loops.
			for (int row = 1; row < 11; row++)
			{
				ConversionTable[row][row] = 1.0;
				for (int column = (row + 1); column < 11; column++)
				{
					if (row < 8 /* не проценты */ && column < 8 /* дефолтный с not a number*/)
					{
						ConversionTable[row ][column] = ConversionTable[row][0] / ConversionTable[column][0];
					}
					else if (row >= 8 && column >= 8)
					{
						ConversionTable[row][column] = ConversionTable[row][0] / ConversionTable[column][0];
					}
					ConversionTable[column][row] = 1.0 / ConversionTable[row][column];
				}
				// Conversions from kind 0 are the reciprocals of the column-0 seeds.
				ConversionTable[0][row] = 1.0 / ConversionTable[row][0];
			}
		}
		public static double[][] ConversionTable;

		#region IAttributeEvaluator Implementation
		/// <summary>
		/// A Relative2 source with a Relative2 target gives 1. Otherwise percentBase is unboxed to
		/// double, which throws if it is null or another type, and scaled by 0.01 times the
		/// Absolute2-to-target factor. For example, a base of 200 with factor 1 gives 2. Any
		/// non-relative source converted to Relative2 returns NaN.
		/// </summary>
		public double GetLength3(Dalronia.Xml.Attributes.AttributeKind source, Dalronia.Xml.Attributes.AttributeKind target, object percentBase)
		{
			if (source == Dalronia.Xml.Attributes.AttributeKind.Relative2)
			{
				if (target == source)
					return 1.0;
				double d = (double) percentBase;
				return .01*d*GetLength3(Dalronia.Xml.Attributes.AttributeKind.Absolute2, target, null);
			}
			if (target == Dalronia.Xml.Attributes.AttributeKind.Relative2)
				return double.NaN;
			return ConversionTable[(int) source][(int) target];
		}
		#endregion
	}
}
