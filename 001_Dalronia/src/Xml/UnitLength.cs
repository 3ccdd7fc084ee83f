/*
 * A number tagged with a LengthUnit, convertible through an ILengthContext when one is given and
 * otherwise through a static table of factors. The static constructor seeds a few factors and
 * derives the rest. GetLength multiplies the stored number by the factor from its own unit to the
 * requested one.
 */
using System.Drawing;
using System;
using System.Windows.Forms;
using System.Text;

namespace Dalronia.XML
{
	internal class UnitLength : ILengthProperty, ILengthValue, IXmlValue
	{
			private double number;
			private LengthUnit lengthUnit;

			/// <summary>
			/// Indexed [source, dest] by LengthUnit cast to int; a length in source units times the
			/// entry gives dest units.
			/// </summary>
			public static double[, ] ConversionTable = new double[13, 13];

			static UnitLength()
			{
				// Seed values; NaN seeds spread, so any entry derived by dividing with a NaN seed
				// is NaN as well.
				ConversionTable[(int)LengthUnit.None, (int)LengthUnit.Pica] = System.Double.NaN;
				ConversionTable[(int)LengthUnit.Pixel, (int)LengthUnit.Pica] = 2.834645669291339;
				ConversionTable[(int)LengthUnit.Point, (int)LengthUnit.Pica] = 28.346456692913385;
				ConversionTable[(int)LengthUnit.Pica, (int)LengthUnit.Pica] = 1.0;
				ConversionTable[(int)LengthUnit.Inch, (int)LengthUnit.Pica] = 0.7443;
				ConversionTable[(int)LengthUnit.Centimeter, (int)LengthUnit.Pica] = 72.0;
				ConversionTable[(int)LengthUnit.Millimeter, (int)LengthUnit.Pica] = 12.0;
				ConversionTable[(int)LengthUnit.Em, (int)LengthUnit.Pica] = System.Double.NaN;
				ConversionTable[(int)LengthUnit.Ex, (int)LengthUnit.Pica] = System.Double.NaN;
				ConversionTable[(int)LengthUnit.Percent, (int)LengthUnit.Pica] = System.Double.NaN;
				ConversionTable[(int)LengthUnit.Ratio, (int)LengthUnit.Pica] = System.Double.NaN;
				ConversionTable[(int)LengthUnit.Ex, (int)LengthUnit.Percent] = 57.29577951308232;
				ConversionTable[(int)LengthUnit.Percent, (int)LengthUnit.Ex] = 0.017453292519943295;
				// Derived from the entry set on the line above, so these two assignments must stay
				// in this order.
				ConversionTable[(int)LengthUnit.Ratio, (int)LengthUnit.Ex] = 0.9 * ConversionTable[(int)LengthUnit.Percent, (int)LengthUnit.Ex];
				ConversionTable[(int)LengthUnit.Degree, (int)LengthUnit.Percent] = System.Double.NaN;
				ConversionTable[(int)LengthUnit.Radian, (int)LengthUnit.Percent] = System.Double.NaN;
				// For each pair i < j among the first eleven indices, [i, j] is the ratio of the
				// two rows' seeds in the Pica column when both are below Ex, and in the Ex column
				// otherwise; seeds of 72.0 and 12.0 give 6.0. When j is Pica, the seeded [i, Pica]
				// is left alone and only its reciprocal is written.
				for (int i = 0; i < 11; ++i)
				{
					ConversionTable[i, i] = 1.0;
					for (int j = i + 1; j < 11; ++j)
					{
						if (j != (int)LengthUnit.Pica)
						{
							if (i < (int)LengthUnit.Ex && j < (int)LengthUnit.Ex)
							{
								ConversionTable[i, j] = ConversionTable[i, (int)LengthUnit.Pica] / ConversionTable[j, (int)LengthUnit.Pica];
							}
							else
							{
								ConversionTable[i, j] = ConversionTable[i, (int)LengthUnit.Ex] / ConversionTable[j, (int)LengthUnit.Ex];
							}
						}
						// The reverse entry is the reciprocal, so converting there and back
						// multiplies by 1, or by NaN.
						ConversionTable[j, i] = 1.0 / ConversionTable[i, j];
					}
				}
				// Set after the loop so the derived values cannot replace the fixed None-to-Em
				// factors of 100 and 0.01.
				ConversionTable[(int)LengthUnit.None, (int)LengthUnit.Em] = 100;
				ConversionTable[(int)LengthUnit.Em, (int)LengthUnit.None] = 0.01;
			}
			public UnitLength(double number, LengthUnit lengthUnit)
			{
					this.number = number;
					this.lengthUnit = lengthUnit;
			}
			public double Value
			{
					get
					{
							return number;
					}
					set
					{
							number = value;
					}
			}

			public LengthUnit Unit
			{
					get
					{
							return lengthUnit;
					}
					set
					{
							lengthUnit = value;
					}
			}

			/// <summary>
			/// A non-null context decides the factor entirely; the table is read only when context
			/// is null, where None to Em gives 100.
			/// </summary>
			public static double ConvertLength(LengthUnit source, LengthUnit dest, ILengthContext context)
			{
					if (context != null)
							return context.ConvertUnit (source, dest);
					return ConversionTable[(int)source, (int)dest];
			}

			/// <summary>
			/// Returns a multiplier and the unit of the result. Without a context, subtracting with
			/// one side None keeps the other unit at factor 1. Multiplying equal units gives None
			/// at 1, and multiplying by None keeps the left unit. Multiplying two units lying
			/// strictly between None and Em in enum order gives None with their table factor. Every
			/// other case, including any other operation, gives NaN with None.
			/// </summary>
			public static double ConvertLength(LengthUnit left, LengthUnit right, ArithmeticOp operation, out LengthUnit dest, ILengthContext context)
			{
					if (context != null)
							return context.Calculate (left, right, operation, out dest);
					if (operation == ArithmeticOp.Subtract)
					{
							if (left == LengthUnit.None)
							{
									dest = right;
									return 1d;
							}
							else if (right == LengthUnit.None)
							{
									dest = left;
									return 1d;
							}
					}
					if (operation == ArithmeticOp.Multiply)
					{
							if (left == right)
							{
									dest = LengthUnit.None;
									return 1d;
							}
							else if (right == LengthUnit.None)
							{
									dest = left;
									return 1d;
							}
							else if (right > LengthUnit.None &&
									 left > LengthUnit.None &&
									 right < LengthUnit.Em &&
									 left < LengthUnit.Em)
							{
									dest = LengthUnit.None;
									return ConversionTable[(int)left, (int)right];
							}
					}
					dest = LengthUnit.None;
					return double.NaN;
			}

			/// <summary>
			/// With a null context, UnitLength(2, None) read in Em is 2 × 100 = 200.
			/// </summary>
			public double GetLength(LengthUnit unit, ILengthContext context)
			{
					return number * ConvertLength (lengthUnit, unit, context);
			}

			/// <summary>
			/// No conversion is done: the number comes back in its own unit, which MinFunction and
			/// MaxFunction use to pick their result unit.
			/// </summary>
			public double TryGetLength(out LengthUnit unit, ILengthContext context)
			{
					unit = lengthUnit;
					return number;
			}

			public override string ToString()
			{
					StringBuilder result = new StringBuilder ();
					Dalronia.Core.UnitConverter.Write (number, result, 6);
					// A unit outside the listed cases throws.
					switch (lengthUnit)
					{
							case LengthUnit.Point:
									return result.Append ("cm").ToString ();
							case LengthUnit.Percent:
									return result.Append ("deg").ToString ();
							case LengthUnit.Degree:
									return result.Append ("em").ToString ();
							case LengthUnit.Radian:
									return result.Append ("ex").ToString ();
							case LengthUnit.Ratio:
									return result.Append ("grad").ToString ();
							case LengthUnit.Centimeter:
									return result.Append ("in").ToString ();
							case LengthUnit.Pixel:
									return result.Append ("mm").ToString ();
							case LengthUnit.None:
									return result.ToString ();
							case LengthUnit.Millimeter:
									return result.Append ("pc").ToString ();
							case LengthUnit.Em:
									return result.Append ('%').ToString ();
							case LengthUnit.Pica:
									return result.Append ("pt").ToString ();
							case LengthUnit.Inch:
									return result.Append ("px").ToString ();
							case LengthUnit.Ex:
									return result.Append ("rad").ToString ();
							default:
									throw new Exception("unknown units");
					}

			}

			/// <summary>
			/// XOR is order-independent, so this matches NumberLength's hash when the unit is None.
			/// </summary>
			public override int GetHashCode()
			{
					return lengthUnit.GetHashCode () ^ number.GetHashCode ();
			}

			public override bool Equals(object obj)
			{
					ILengthProperty that = obj as ILengthProperty;
					return that != null && that.Value == number && that.Unit == lengthUnit;
			}

			public int Type
			{
					get
					{
							return -1;
					}
			}
	}
}
