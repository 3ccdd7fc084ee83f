/*
 * Converts between attribute kinds using a precomputed 13 by 13 factor table indexed by the kinds'
 * integer values, with percentages handled separately. The evaluator methods it implements are not
 * supported.
 */
using System;
using Dalronia.Publisher.Paging;
using Dalronia.Formatting;
using Dalronia.Xml.Attributes;

namespace Dalronia.Xml.Layout
{
	using ConversionMode = Dalronia.Xml.Attributes.FillRule;
	using PropertyAttribute = Dalronia.Xml.IAttribute;
	internal class UnitConverter : IAttributeEvaluator
	{
		public static double[][] Factors;

		static UnitConverter()
		{
			// Column 0 holds each kind's factor against kind 0. The loop derives the other pairs
			// as quotients within kinds 1 to 7 and within kinds 8 to 10, so cross-group pairs and
			// kinds 11 and 12 stay NaN. For example, Factors[1][2] = 3.808/38.08 ≈ 0.1.
			Factors = Utils.CreateJaggedArray<double>(13, 13, double.NaN);

			Factors[0][0] = 1;
			Factors[1][0] = 3.8084719458435297;
			Factors[2][0] = 38.08471945843529;
			Factors[3][0] = 1.3435442697836895;
			Factors[4][0] = 1;
			Factors[5][0] = 96.73518742442565;
			Factors[6][0] = 16.122531237404274;
			Factors[7][0] = double.NaN;
			Factors[9][0] = 1;
			Factors[8][0] = 57.2957795130823208;
			Factors[10][0] = 0.9;
			Factors[11][0] = double.NaN;
			Factors[12][0] = double.NaN;

			for (int i = 1; i < 11; ++i)
			{
				Factors[i][i] = 1;

				for (int j = i + 1; j < 11; ++j)
				{
					if (i < 8 && j < 8)
						Factors[i][j] = Factors[i][0] / Factors[j][0];
					else if (i >= 8 && j >= 8)
						Factors[i][j] = Factors[i][0] / Factors[j][0];

					Factors[j][i] = 1 / Factors[i][j];
				}

				Factors[0][i] = 1 / Factors[i][0];
			}
		}

		public double GetScaledValue (AttributeKind source, AttributeKind target, object value)
		{
			if (source == AttributeKind.Percent)
			{
				if (target == source)
					return 1;

				// A percentage is scaled through the Scale kind, and the value must be a boxed
				// double. For example, a value of 50 with a Scale-to-target factor of 2 gives 0.01
				// × 50 × 2 = 1.
				double d = (double)value;

				return (1.0 / 100.0) * d * GetScaledValue (AttributeKind.Scale, target, null);
			}
			else if (target == AttributeKind.Percent)
				return double.NaN;

			return Factors[(int)source][(int)target];
		}


		#region IAttributeEvaluator Members
		double IAttributeEvaluator.GetOperandValue (AttributeKind left, AttributeKind right, ConversionMode mode, out AttributeKind resultKind, object value)
		{
			throw new NotSupportedException ();
		}

		PropertyAttribute IAttributeEvaluator.SelectAttribute (PropertyAttribute[] attributes, Tag tag, object value)
		{
			throw new NotSupportedException ();
		}
		#endregion
	}
}
