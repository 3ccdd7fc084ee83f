/*
 * Evaluates one guide formula: a function code applied to up to three operand lengths, each any
 * LengthAttribute including another MathFunctionAttribute, so evaluation recurses through the
 * operands. FunctionNames maps formula keywords to the codes, and ToString searches it by value to
 * write the keyword back. Angles pass through DrawingMlConverter.ArcScale, which divides the Atan2
 * result and multiplies the inputs of the trigonometric functions.
 */
using System;

using Dalronia.Xml;
using Dalronia.Xml.Attributes;
using Dalronia.Collections;
using Dalronia.Charting;

namespace Dalronia.Diagrams.Shapes.Attributes
{
	using LengthAttribute = Dalronia.Xml.Attributes.LengthAttribute;
	using TagTable = Dalronia.Collections.KeywordMap<int>;
	class MathFunctionAttribute : LengthAttribute
	{
		public static TagTable FunctionNames = GetFunctionNamesHash();

		#region function

		public const int
			Value					= 2,
			AddSubtract				= 3,
			MultiplyDivide			= 4,
			AddDivide				= 5,
			Abs						= 6,
			Min						= 7,
			Max						= 8,
			Conditional				= 9,
			Magnitude				= 10,
			Atan2					= 11,
			Sin						= 12,
			Cos						= 13,
			CosAtan2				= 14,
			SinAtan2				= 15,
			Sqrt					= 16,
			Clamp					= 17,
			Tan						= 18;
		
		#endregion

		private readonly LengthAttribute length0;
		private readonly LengthAttribute length1;
		private readonly LengthAttribute length2;
        /// <summary>
        /// Holds one of the code constants above; a code with no case in GetLength evaluates to
        /// NaN.
        /// </summary>
        private readonly int function;

        public MathFunctionAttribute(
			LengthAttribute length0,
			LengthAttribute length1,
			LengthAttribute length2,
            int function)
		{
			this.length0 = length0;
			this.length1 = length1;
			this.length2 = length2;
			this.function = function;
		}

        private static TagTable GetFunctionNamesHash()
		{
			TagTable result =
				new TagTable(Tan, false);
			result.Add("val", Value);
			result.Add("+-", AddSubtract);
			result.Add("*/", MultiplyDivide);
			result.Add("+/", AddDivide);
			result.Add("abs", Abs);
			result.Add("min", Min);
			result.Add("max", Max);
			result.Add("?:", Conditional);
			
			result.Add("mod", Magnitude);
			result.Add("at2", Atan2);
			result.Add("sin", Sin);
			result.Add("cos", Cos);
			result.Add("cat2", CosAtan2);
			result.Add("sat2", SinAtan2);
			result.Add("sqrt", Sqrt);
			result.Add("pin", Clamp);
			result.Add("tan", Tan);

			return result;
		}

		public override double GetLength(
			AttributeKind dimen,
            IAttributeEvaluator conv,
            object arg)
		{
			switch (function)
			{
				case Value:
					return length0.GetLength(dimen, conv, arg);
				case AddSubtract:
					// Operands are evaluated in order; for example, +- 10 5 3 gives 10 + 5 - 3 =
					// 12.
					return length0.GetLength(dimen, conv, arg) +
						length1.GetLength(dimen, conv, arg) -
						length2.GetLength(dimen, conv, arg);
				case MultiplyDivide:
					// Computes a * b / c; a zero divisor yields infinity or NaN under double
					// arithmetic rather than an exception.
					return length0.GetLength(dimen, conv, arg) *
						length1.GetLength(dimen, conv, arg) /
						length2.GetLength(dimen, conv, arg);
				case AddDivide:
					return
						(length0.GetLength(dimen, conv, arg) +
						length1.GetLength(dimen, conv, arg)) /
						length2.GetLength(dimen, conv, arg);
				case Abs:
					return Math.Abs(
						length0.GetLength(dimen, conv, arg));
				case Min:
					return Math.Min(
						length0.GetLength(dimen, conv, arg),
						length1.GetLength(dimen, conv, arg));
				case Max:
					return Math.Max(
						length0.GetLength(dimen, conv, arg),
						length1.GetLength(dimen, conv, arg));
				case Conditional:
					{
						double val = length0.GetLength(dimen, conv, arg);
						// Only the chosen branch is evaluated; a zero or negative test value
						// selects length2.
						if (val > 0)
							return length1.GetLength(dimen, conv, arg);
						else
							return length2.GetLength(dimen, conv, arg);
					}
				case Magnitude:
					// All three operands are read here, unlike Abs or Sqrt, which read only
					// length0.
					return Math.Sqrt(
						Math.Pow(length0.GetLength(dimen, conv, arg), 2) +
						Math.Pow(length1.GetLength(dimen, conv, arg), 2) +
						Math.Pow(length2.GetLength(dimen, conv, arg), 2));
				case Atan2:
					// length1 is the y argument and length0 the x argument; the radian result is
					// divided by ArcScale.
					return Math.Atan2(
						length1.GetLength(dimen, conv, arg),
						length0.GetLength(dimen, conv, arg)) / DrawingMlConverter.ArcScale;
				case Sin:
					return length0.GetLength(dimen, conv, arg) * 
						Math.Sin(DrawingMlConverter.ArcScale * 
							length1.GetLength(dimen, conv, arg));
				case Cos:
					return length0.GetLength(dimen, conv, arg) *
                        Math.Cos(DrawingMlConverter.ArcScale *
							length1.GetLength(dimen, conv, arg));
				case CosAtan2:
					{
						// The angle is Math.Atan2(length2, length1), so length2 acts as the y
						// argument, and length0 scales the result; SinAtan2 below uses the same
						// angle.
						double x = length2.GetLength(dimen, conv, arg);
						double y = length1.GetLength(dimen, conv, arg);
						return length0.GetLength(dimen, conv, arg) *
							Math.Cos(Math.Atan2(x, y));
					}
				case SinAtan2:
					{
						double x = length2.GetLength(dimen, conv, arg);
						double y = length1.GetLength(dimen, conv, arg);
						return length0.GetLength(dimen, conv, arg) *
							Math.Sin(Math.Atan2(x, y));
					}
				case Tan:
					return length0.GetLength(dimen, conv, arg) *
                        Math.Tan(DrawingMlConverter.ArcScale *
							length1.GetLength(dimen, conv, arg));
				case Sqrt:
					return Math.Sqrt(length0.GetLength(dimen, conv, arg));
				case Clamp:
					{
						// length0 is the lower limit and length2 the upper. The lower check runs
						// first, so pin 0 150 100 returns 100 and pin 0 -5 100 returns 0, and
						// length2 is evaluated only when the value is not below the lower limit.
						double limitMin = length0.GetLength(dimen, conv, arg);
						double val = length1.GetLength(dimen, conv, arg);
						if (val < limitMin)
							return limitMin;
						double limitMax = length2.GetLength(dimen, conv, arg);
						if (val > limitMax)
							return limitMax;
						return val;
					}
			}
			return Double.NaN;
		}

		/// <summary>
		/// Writes the guide formula: the function name, then its operands, each after a space.
		/// </summary>
		public override void ToString(TextBuilder builder)
		{
			// The first table entry whose code matches is written; an unknown code writes no name,
			// and null operands are skipped.
			foreach (System.Collections.Generic.KeyValuePair<string, int> name in FunctionNames)
				if (name.Value == function)
				{
					builder.Append(name.Key);
					break;
				}
			foreach (LengthAttribute operand in new LengthAttribute[] { length0, length1, length2 })
				if (operand != null)
				{
					builder.Append(" ");
					operand.ToString(builder);
				}
		}

		public override double GetLengthWithUnit(
			out AttributeKind dimen,
            IAttributeEvaluator obj,
            object arg)
		{
			// Reports kind 0 and evaluates the formula with that kind.
			dimen = 0;
			return GetLength(dimen, obj, arg);
		}

		public override bool Equals(LengthAttribute attr)
		{
			// Equal only to another MathFunctionAttribute with the same code and pairwise-equal
			// operands, compared through Utils.Equals.
			MathFunctionAttribute anotherInstruction = attr as MathFunctionAttribute;
			if (anotherInstruction == null)
				return false;
			
			if (!Utils.Equals(
				this.function, anotherInstruction.function))
				return false;

			return
				Utils.Equals(this.length0, anotherInstruction.length0) &&
				Utils.Equals(this.length1, anotherInstruction.length1) &&
				Utils.Equals(this.length2, anotherInstruction.length2);
		}
	}
}
