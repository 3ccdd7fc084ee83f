/*
 * A unitless double with the same conversion rules as IntegerLength, plus value equality that
 * matches other unitless lengths.
 */
using System;
using System.Text;
using Dalronia.Xml;

namespace Dalronia.XML
{
	internal class NumberLength : ILengthProperty, ILengthValue, IXmlValue
	{
			private double number;

			public NumberLength(double number)
			{
					this.number = number;
			}

			public double Value
			{
					get
					{
							return number;
					}
			}
			public LengthUnit Unit
			{
					get
					{
							return LengthUnit.None;
					}
			}

			public double GetLength(LengthUnit unit, ILengthContext context)
			{
					if (unit == LengthUnit.None)
					{
							return number;
					}
					// Em uses the fixed factor 100 without the context, so 0.25 becomes 25; other
					// units need a non-null context.
					if (unit == LengthUnit.Em)
					{
							return 100.0 * number;
					}
					return number * context.ConvertUnit (LengthUnit.None, unit);
			}

			public double TryGetLength(out LengthUnit unit, ILengthContext context)
			{
					unit = LengthUnit.None;
					return number;
			}

			public int Type
			{
					get
					{
							return -5;
					}
			}

			public override string ToString()
			{
					StringBuilder result = new StringBuilder ();
					Dalronia.Core.UnitConverter.Write (number, result, 6);
					return result.ToString ();
			}

			/// <summary>
			/// Equal to any ILengthProperty with the same value and unit None, so NumberLength(3)
			/// equals IntegerLength(3) and UnitLength(3, None).
			/// </summary>
			public override bool Equals(object obj)
			{
					ILengthProperty that = obj as ILengthProperty;
					return that != null && that.Value == number && that.Unit == LengthUnit.None;
			}

			/// <summary>
			/// Uses the same XOR of number and None hashes as UnitLength with unit None, so lengths
			/// that Equals treats as equal also hash alike.
			/// </summary>
			public override int GetHashCode()
			{
					return number.GetHashCode () ^ LengthUnit.None.GetHashCode ();
			}
	}
}
