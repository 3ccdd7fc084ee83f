/*
 * Evaluates a shape formula. An integer function code selects an operation, and up to three
 * operand attributes are evaluated with the caller's kind, evaluator and context and then
 * combined. The static Operators table maps formula names to these codes. Several operations round
 * with Math.Floor(v + 0.5), Mid and Sqrt use the truncating Round helper, some return raw values,
 * and an unknown code gives NaN. Angle values are scaled by 65536.
 */
using System;

using Dalronia.Collections;
using Dalronia.Xml;
using Dalronia.Xml.Attributes;
using Dalronia.Drawing;
using Dalronia.Layout.Attributes;
namespace Dalronia.Layout.Attributes
{
	public class FormulaAttribute : LengthAttribute
	{
		public const int Val = 2;
		public const int Sum = 3;
		public const int Product = 4;
		public const int Mid = 5;
		public const int Abs = 6;
		public const int Min = 7;
		public const int Max = 8;
		public const int If = 9;
		public const int Mod = 10;
		public const int Atan2 = 11;
		public const int Sin = 12;
		public const int Cos = 13;
		public const int CosAtan2 = 14;
		public const int SinAtan2 = 15;
		public const int Sqrt = 16;
		public const int SumAngle = 17;
		public const int Ellipse = 18;
		public const int Tan = 19;

		/// <summary>
		/// This is π/180 divided by 65536, the number of radians in 1/65536 of a degree. Dividing
		/// an Atan2 result by it gives degrees times 65536: atan2(1, 1) = π/4 becomes 45 × 65536 =
		/// 2949120.
		/// </summary>
		private readonly double angleUnit = 0.017453292519943295 / Math.Pow(2, 16);
		
		/// <summary>
		/// An operand that the chosen function does not read is never evaluated.
		/// </summary>
		private readonly LengthAttribute first;
		private readonly LengthAttribute second;
		private readonly LengthAttribute third;
		private readonly int function;
		

		public FormulaAttribute(LengthAttribute first, LengthAttribute second, LengthAttribute third, int function)
		{
			this.first = first;
			this.second = second;
			this.third = third;
			this.function = function;
		}

		static FormulaAttribute()
		{
			Operators = new TagTable(Ellipse, false);
			Operators.Register("val", Val);
			Operators.Register("sum", Sum);
			Operators.Register("product", Product);
			// Both names map to Product, so looking up either one gives the same code.
			Operators.Register("prod", Product);
			Operators.Register("mid", Mid);
			Operators.Register("abs", Abs);
			Operators.Register("min", Min);
			Operators.Register("max", Max);
			Operators.Register("if", If);
			Operators.Register("mod", Mod);
			Operators.Register("atan2", Atan2);
			Operators.Register("sin", Sin);
			Operators.Register("cos", Cos);
			Operators.Register("cosatan2", CosAtan2);
			Operators.Register("sinatan2", SinAtan2);
			Operators.Register("sqrt", Sqrt);
			Operators.Register("sumangle", SumAngle);
			Operators.Register("ellipse", Ellipse);
			Operators.Register("tan", Tan);
		}

		public override double GetLength(AttributeKind x, IAttributeEvaluator doc, Object context)
		{
			switch (function)
			{
					// val
				case Val:
					return first.GetLength(x, doc, context);
					// sum
					// product
				case Sum:
				case Product:
					{
						// take the first two arguments
						double value1 = first.GetLength(x, doc, context);
						double value2 = second.GetLength(x, doc, context);

						// add and subtract for sum, multiply and divide for product.

						if (function == Sum)
						{
							// Sum computes first + second − third with no rounding, so 10, 5 and 3
							// give 12.
							return value1 + value2 - third.GetLength(x, doc, context);
						}
						// Product computes first × second ÷ third rounded half up, so 3, 5 and 2
						// give 7.5, which becomes 8. A third operand of zero produces a double
						// infinity or NaN rather than an exception.
						return Math.Floor(value1 * value2 / third.GetLength(x, doc, context) + 0.5);
					}
					// mid
				case Mid:
					{
						// get the values and average them
						double value1 = first.GetLength(x, doc, context);
						double value2 = second.GetLength(x, doc, context);
						// Values of 3 and 4 average to 3.5, which Round turns into 4.
						return Round((value1 + value2) / 2.0);
					}
					// abs
				case Abs:
					{
						// take the absolute value.
						return Math.Abs(first.GetLength(x, doc, context));
					}
					// min
				case Min:
					{
						double value1 = first.GetLength(x, doc, context);
						double value2 = second.GetLength(x, doc, context);
						
						// return the min of the two values
						return Math.Min(value1, value2);
					}
				case Max:
					{
						// get the two arguments of this function and return the 
						// max of the two
						double value1 = first.GetLength(x, doc, context);
						double value2 = second.GetLength(x, doc, context);

						return Math.Max(value1, value2);
					}
					// if
				case If:
					{
						// if the value is greater then zero, then we take the second value...
						if (first.GetLength(x, doc, context) > 0.0)
						{
							return second.GetLength(x, doc, context);
						}
						// otherwise we take the third value...
						return third.GetLength(x, doc, context);
					}
					// mod
				case Mod:
					{
						double value1 = first.GetLength(x, doc, context);
						double value2 = second.GetLength(x, doc, context);
						double value3 = third.GetLength(x, doc, context);

						// return the length of the vector of the three values...
						return Math.Floor(Math.Sqrt(Math.Pow(value1, 2) + Math.Pow(value2, 2) + Math.Pow(value3, 2)) + 0.5);
					}
					// atan2
				case Atan2:
					{
						// The second operand is passed to Math.Atan2 as y and the first as x.
						// First 1 and second 1 give 2949120.
						return Math.Floor(Math.Atan2(second.GetLength(x, doc, context), first.GetLength(x, doc, context)) / angleUnit + 0.5);
					}
					// sin
				case Sin:
					{
						// The angle operand is evaluated with AttributeKind.n2F10 and
						// LengthProperty.Auto instead of the caller's kind and context. Its
						// quotient by 65536 goes to Math.Sin as it is.
						return Math.Floor(first.GetLength(x, doc, context) * Math.Sin(second.GetLength(AttributeKind.n2F10, doc, UnitResolverBase.LengthProperty.Auto)/65536) + 0.5);
					}
					// cos
				case Cos:
					{
						// The angle operand is handled exactly as in Sin.
						return Math.Floor(first.GetLength(x, doc, context) * Math.Cos(second.GetLength(AttributeKind.n2F10, doc, UnitResolverBase.LengthProperty.Auto) / 65536) + 0.5);
					}
					// cosatan2
					// sinatan2
				case CosAtan2:
				case SinAtan2:
					{
						// Operands are read as first, third, second. Atan2 takes third as y and
						// second as x, so 100, 0 and 1 give atan2(1, 0) = π/2. That makes CosAtan2
						// return 0 and SinAtan2 return 100.
						double value1 = first.GetLength(x, doc, context);
						double value2 = third.GetLength(x, doc, context);
						double value3 = second.GetLength(x, doc, context);
						if (function == CosAtan2)
						{
							return Math.Floor(value1 * Math.Cos(Math.Atan2(value2, value3)) + 0.5);
						}
						return Math.Floor(value1 * Math.Sin(Math.Atan2(value2, value3)) + 0.5);
					}
					// sqrt
				case Sqrt:
					{
						// return the square root of the first value
						return Round(Math.Sqrt(first.GetLength(x, doc, context)));
					}
					// sumangle
				case SumAngle:
					{
						// There is no rounding here. For example, 1, 2 and 3 give 1 + 131072 -
						// 196608 = -65535.
						return first.GetLength(x, doc, context) + second.GetLength(x, doc, context) * 65536 - third.GetLength(x, doc, context)*65536;
					}
					// ellipse
				case Ellipse:
					{
						double value1 = first.GetLength(x, doc, context);
						double value2 = second.GetLength(x, doc, context);
						double value3 = third.GetLength(x, doc, context);

						// Values of 3, 5 and 10 give 10 × sqrt(1 − 0.36) = 8. When the absolute
						// value of first is larger than that of second, the square root receives a
						// negative number and the result is NaN.
						return Math.Floor(value3 *
							               Math.Sqrt(1 - Math.Pow(value1/value2, 2)) + 0.5);
															
					}
					//tan
				case Tan:
					{
						// The angle is divided by 65536 before Math.Tan, as for sin and cos.
						return Math.Floor(first.GetLength(x, doc, context)*Math.Tan(second.GetLength(AttributeKind.n2F10, doc, UnitResolverBase.LengthProperty.Auto) / 65536) + 0.5);
					}
				// Any code outside the cases, for example 0 or 1, returns NaN instead of throwing.
				default:
					return double.NaN;
			}
		}

		public override double GetValue(out AttributeKind kind, IAttributeEvaluator evaluator, object context)
		{
			// The reported kind is always 0, and the formula is evaluated with that same kind.
			kind = 0;
			return GetLength(kind, evaluator, context);
		}
		
		/// <summary>
		/// The int cast truncates toward zero, so negative values differ from Math.Floor. For -1.7
		/// this returns (int)(-1.2) = -1, while Math.Floor(-1.2) is -2.
		/// </summary>
		private static double Round(double value)
		{
			return (int) (value + 0.5);
		}

		public override bool Equals(LengthAttribute other)
		{
			FormulaAttribute formula = other as FormulaAttribute;
			if (formula == null)
			{
				return false;
			}
			// Returns true only for another FormulaAttribute with the same function code and
			// pairwise equal operands.
			return Utils.Equals(function, formula.function) && Utils.Equals(first, formula.first) && Utils.Equals(second, formula.second) && Utils.Equals(third, formula.third);
		}

		/// <summary>
		/// Maps names to function codes and is filled by the static constructor.
		/// </summary>
		public static TagTable Operators;
	}
}
