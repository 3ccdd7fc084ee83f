/*
 * A whole number with no unit, readable as a length in other units through fixed or
 * context-supplied factors.
 */
using System;
using System.Text;

namespace Dalronia.XML
{
	internal class IntegerLength : ILengthProperty, ILengthValue, IXmlValue
	{
			private int number;

			public IntegerLength(int number)
			{
					this.number = number;
			}

			/// <summary>
			/// Seen through ILengthProperty, the number is a double; the public Value keeps it as
			/// an int.
			/// </summary>
			double ILengthProperty.Value
			{
					get
					{
							return number;
					}
			}

			public int Value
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
					// Em is handled without the context using a fixed factor of 100, so 3 becomes
					// 300; any other non-None unit needs a non-null context.
					if (unit == LengthUnit.Em)
					{
							return number * 100;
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
							return -6;
					}
			}
			public override string ToString()
			{
				StringBuilder result = new StringBuilder ();

				Dalronia.Core.UnitConverter.Write ((double)number,result,0);
				return result.ToString();
			}
	}
}
