/*
 * Converts numbers between attribute kinds and builds numeric functions over length attributes. A
 * table filled once in the static constructor gives the factor between any two kinds numbered 0 to
 * 12, with NaN for pairs that do not convert. The Evaluate overloads use that table when no
 * IAttributeEvaluator is given and defer to the evaluator otherwise. UnaryFunction and
 * BinaryFunction read their operands in a fixed kind and scale the result through Evaluate to
 * whatever kind the caller asks for. EvaluateMathFunction applies rounding, abs, min and max to
 * arguments that are already numeric.
 */
using System;
using Dalronia.Drawing;
using Dalronia.Xml.Attributes;

using UnaryOperation = Dalronia.Xml.Attributes.Expressions.Operators.UnaryOperation;

namespace Dalronia.Xml
{
	using NumericAttribute = Dalronia.Xml.Attributes.LengthAttribute;
	/// <summary>
	/// Summary description for CssFunctions.
	/// </summary>
	public static class CssFunctions
	{
		#region Fields

		/// <summary>
		/// conversionFactors[i][j] multiplies a value of kind i to give kind j. Only two groups get
		/// real numbers: indices 1 to 6, set relative to column 3, and indices 8 to 10, set
		/// relative to column 9; every other pair stays NaN.
		/// </summary>
		private static readonly double[][] conversionFactors;

		#endregion

		#region Ctors

		static CssFunctions()
		{
			// Every cell starts as NaN, so any pair not set below reports that no conversion
			// exists.
			conversionFactors = Utils.CreateJaggedArray<double>(13, 13, double.NaN);
			conversionFactors[0][3] = double.NaN;

			// Column 3 holds each length index's factor into index 3, whose own factor is 1.0.
			// Index 7 gets no factor and so stays NaN against every length index.
			conversionFactors[1][3] = 2.834645669291339;
			conversionFactors[2][3] = 28.346456692913385;
			conversionFactors[3][3] = 1.0;
			conversionFactors[4][3] = 0.7443;
			conversionFactors[5][3] = 72.0;
			conversionFactors[6][3] = 12.0;

			// Column 9 does the same for the angle group, giving indices 8 and 10 relative to
			// index 9.
			conversionFactors[8][9] = 180.0 / Math.PI;
			conversionFactors[10][9] = 0.9;

			// These two stay NaN as the fill already made them. Rows 11 and 12 also lie outside
			// the loop below, so even their diagonal cells remain NaN.
			conversionFactors[11][9] = double.NaN;
			conversionFactors[12][9] = double.NaN;

			// Only indices 0 to 10 are paired. Each upper-triangle cell is the ratio of the two
			// rows' factors into a shared column, and its mirror cell gets the reciprocal.
			// Example: [5][6] = 72 / 12 = 6, so [6][5] = 1/6, and [8][10] = (180/π) / 0.9 ≈ 63.66.
			for (int i = 0; i < 11; i++)
			{
				conversionFactors[i][i] = 1.0;
				for (int j = i + 1; j < 11; j++)
				{
					if (j != 3 && j != 9)
					{
						// Pairs with both indices below 8 go through column 3, and any pair with
						// an index of 8 or more goes through column 9. A length paired with an
						// angle therefore reads a NaN factor and stays NaN.
						if (i < 8 && j < 8)
						{
							// Rows after 3 read column 3 as rewritten by the mirror step of the i
							// = 3 pass, 1 / (1 / factor), which equals the preset value up to
							// rounding.
							conversionFactors[i][j] = conversionFactors[i][3] / conversionFactors[j][3];
						}
						else
						{
							conversionFactors[i][j] = conversionFactors[i][9] / conversionFactors[j][9];
						}
					}
					// The mirror entry is always the reciprocal, which keeps the table symmetric.
					// This also covers columns 3 and 9, which the branch above skips.
					conversionFactors[j][i] = 1.0 / conversionFactors[i][j];
				}
			}
		}

		#endregion

		/// <summary>
		/// Casts both kinds to table indices; any index outside 0 to 12 gives NaN rather than an
		/// exception.
		/// </summary>
		public static double GetConversionFactor(AttributeKind sourceKind, AttributeKind targetKind)
		{
			int i = (int)sourceKind;
			int j = (int)targetKind;
			if (i >= 0 && i < 13 && j >= 0 && j < 13)
			{
				return conversionFactors[i][j];
			}
			return double.NaN;
		}

		/// <summary>
		/// Returns the factor that turns one unit of sourceKind into targetKind. Without an
		/// evaluator, Relative2 resolves against context, which must then be a boxed double, and
		/// the result is 1% of it: context 250.0 gives 2.5. A null or differently typed context
		/// throws when unboxed, and every other kind comes from the table.
		/// </summary>
		public static double Evaluate(AttributeKind sourceKind, AttributeKind targetKind, IAttributeEvaluator evaluator, Object context)
		{
			if (ReferenceEquals(evaluator, null))
			{
				if (sourceKind != AttributeKind.Relative2)
				{
					return GetConversionFactor(sourceKind, targetKind);
				}
				double length = (double)context;
				return (0.01 * length);
			}
			return evaluator.GetLength3(sourceKind, targetKind, context);
		}

		/// <summary>
		/// With an evaluator, the combined kind and factor come from GetLength2; without one,
		/// EvaluateFallback works them out from the table.
		/// </summary>
		public static double Evaluate(AttributeKind firstKind, AttributeKind secondKind, FillRule rule, out AttributeKind resultKind, IAttributeEvaluator evaluator, Object context)
		{
			if (!ReferenceEquals(evaluator, null))
			{
				return evaluator.GetLength2(firstKind, secondKind, rule, out resultKind, context);
			}
			return EvaluateFallback(firstKind, secondKind, rule, out resultKind, evaluator, context);
		}

		/// <summary>
		/// Finds the factor and resulting kind when two quantities are multiplied or divided.
		/// Multiplying by a kind-0 quantity keeps the other quantity's kind with factor 1. Dividing
		/// equal kinds gives None with factor 1, and dividing by a kind-0 quantity keeps the first
		/// kind. Every case not matched here returns NaN with kind None.
		/// </summary>
		public static double EvaluateFallback(AttributeKind firstKind, AttributeKind secondKind, FillRule rule, out AttributeKind resultKind, IAttributeEvaluator evaluator, Object context)
		{
			if (rule == FillRule.Multiply)
			{
				if (firstKind == 0)
				{
					resultKind = secondKind;
					return 1;
				}
				if (secondKind == 0)
				{
					resultKind = firstKind;
					return 1;
				}
			}
			if (rule == FillRule.Divide)
			{
				if (firstKind == secondKind)
				{
					resultKind = AttributeKind.None;
					return 1;
				}
				if (secondKind == 0)
				{
					resultKind = firstKind;
					return 1;
				}
				// Both kinds must fall in 1 to 6, so only pairs with real table entries reach
				// Evaluate. The result is a plain number scaled by the factor between the two
				// kinds: kind 5 divided by kind 6 gives 6 without an evaluator.
				if (secondKind > 0 && firstKind > 0 && (int)secondKind < 7 && (int)firstKind < 7)
				{
					resultKind = AttributeKind.None;
					return Evaluate(firstKind, secondKind, evaluator, context);
				}
			}
			resultKind = AttributeKind.None;
			return double.NaN;
		}

		/// <summary>
		/// Returns the signed angle in radians, from -π to π, from the first vector to the second.
		/// The cosine is the dot product over both lengths, clamped to [-1, 1] so rounding cannot
		/// push Acos out of range, and the sign of the cross product gives the direction. Example:
		/// (1, 0) to (0, 1) gives +π/2. A zero cross product counts as negative, so opposite
		/// vectors give -π, and a zero-length vector gives NaN.
		/// </summary>
		public static double GetAngle(double x1, double y1, double x2, double y2)
		{
			double sum = (x1 * x2 + y1 * y2) /
				(Math.Sqrt(x1 * x1 + y1 * y1) * Math.Sqrt(x2 * x2 + y2 * y2));
			return (((x1 * y2 - y1 * x2) > 0 ? 1 : -1) * Math.Acos(Math.Min(1, Math.Max(-1, sum))));
		}

		/// <summary>
		/// Returns the unit suffix written after a number of this kind; None and any kind not
		/// listed give an empty string.
		/// </summary>
		public static String ToString(AttributeKind kind)
		{
			switch (kind)
			{
				case AttributeKind.None:
					return String.Empty;
				case AttributeKind.Millimeter:
					return "mm";
				case AttributeKind.Relative:
					return "cm";
				case AttributeKind.Absolute2:
					return "pt";
				case AttributeKind.Absolute3:
					return "px";
				case AttributeKind.Inch:
					return "in";
				case AttributeKind.Pica:
					return "pc";
				case AttributeKind.Relative2:
					return "%";
				case AttributeKind.Radian:
					return "rad";
				case AttributeKind.Degree:
					return "deg";
				case AttributeKind.Grad:
					return "grad";
				case AttributeKind.Em:
					return "em";
				case AttributeKind.Ex:
					return "ex";
				default:
					return String.Empty;
			}
		}

		/// <summary>
		/// Applies a one-argument function to an operand. The operand is always read in inputKind
		/// with the innerContext fixed at construction, not the caller's context; only the final
		/// scaling to the requested kind uses the caller's evaluator and context.
		/// </summary>
		private sealed class UnaryFunction : NumericAttribute
		{
			private readonly NumericAttribute operand;
			private readonly UnaryOperation function;
			private readonly AttributeKind inputKind;
			private readonly AttributeKind resultKind;
			private readonly string name;
			private readonly object innerContext;

			public UnaryFunction(NumericAttribute operand, UnaryOperation function, AttributeKind inputKind, AttributeKind resultKind, object innerContext, string name)
			{
				this.operand = operand;
				this.function = function;
				this.inputKind = inputKind;
				this.resultKind = resultKind;
				this.name = name;
				this.innerContext = innerContext;
			}

			public override double GetLength(AttributeKind kind, IAttributeEvaluator evaluator, Object context)
			{
				// Scales the function's result from resultKind to kind. With no evaluator and a
				// resultKind other than Relative2, this is a table factor, so asking for an
				// unconvertible kind yields NaN.
				return function(operand.GetLength(inputKind, evaluator, innerContext)) * CssFunctions.Evaluate(resultKind, kind, evaluator, context);
			}

			/// <summary>
			/// Returns the unscaled result tagged with resultKind, which EvaluateMathFunction
			/// relies on to keep the kind.
			/// </summary>
			public override double GetValue(out AttributeKind kind, IAttributeEvaluator evaluator, Object context)
			{
				kind = resultKind;
				return function(operand.GetLength(inputKind, evaluator, innerContext));
			}

			public override void ToString(ValueWriter writer)
			{
				writer.Append(name);
				writer.Append("(");
				operand.ToString(writer);
				writer.Append(")");
			}

			/// <summary>
			/// Equality compares only name and operand; the function and the two kinds play no
			/// part.
			/// </summary>
			public override bool Equals(NumericAttribute value)
			{
				UnaryFunction other = value as UnaryFunction;
				return other != null && Utils.Equals<string>(name, other.name) && Utils.Equals<NumericAttribute>(operand, other.operand);
			}
		}

		/// <summary>
		/// Two-operand form of UnaryFunction: both operands are read in the same inputKind with
		/// innerContext before function combines them.
		/// </summary>
		private sealed class BinaryFunction : NumericAttribute
		{
			public delegate double BinaryOperation(double first, double second);

			private readonly NumericAttribute first;
			private readonly NumericAttribute second;
			private readonly BinaryOperation function;
			private readonly AttributeKind inputKind;
			private readonly AttributeKind resultKind;
			private readonly string name;
			private readonly object innerContext;

			public BinaryFunction(NumericAttribute first, NumericAttribute second, BinaryOperation function, AttributeKind inputKind, AttributeKind resultKind, object innerContext, string name)
			{
				this.first = first;
				this.second = second;
				this.function = function;
				this.inputKind = inputKind;
				this.resultKind = resultKind;
				this.name = name;
				this.innerContext = innerContext;
			}

			public override double GetLength(AttributeKind kind, IAttributeEvaluator evaluator, Object context)
			{
				return function(first.GetLength(inputKind, evaluator, innerContext), second.GetLength(inputKind, evaluator, innerContext)) * CssFunctions.Evaluate(resultKind, kind, evaluator, context);
			}

			public override double GetValue(out AttributeKind kind, IAttributeEvaluator evaluator, Object context)
			{
				kind = resultKind;
				return function(first.GetLength(inputKind, evaluator, innerContext), second.GetLength(inputKind, evaluator, innerContext));
			}

			public override void ToString(ValueWriter writer)
			{
				writer.Append(name);
				writer.Append("(");
				first.ToString(writer);
				writer.Append(", ");
				second.ToString(writer);
				writer.Append(")");
			}

			public override bool Equals(NumericAttribute value)
			{
				BinaryFunction other = value as BinaryFunction;
				return other != null && Utils.Equals<string>(name, other.name) && Utils.Equals<NumericAttribute>(first, other.first) && Utils.Equals<NumericAttribute>(second, other.second);
			}
		}

		/// <summary>
		/// The operand is requested in Radian before Math.Sin is applied, and the result is a plain
		/// number of kind None.
		/// </summary>
		public static NumericAttribute Sin(NumericAttribute operand)
		{
			return new UnaryFunction(operand, Math.Sin, AttributeKind.Radian, AttributeKind.None, UnitResolverBase.LengthProperty.Auto, "sin");
		}

		public static NumericAttribute Cos(NumericAttribute operand)
		{
			return new UnaryFunction(operand, Math.Cos, AttributeKind.Radian, AttributeKind.None, UnitResolverBase.LengthProperty.Auto, "cos");
		}

		/// <summary>
		/// The operands are passed as (y, x), so the function computes Math.Atan2(y, x). Both are
		/// read as kind None and the result is tagged Radian: x 0 and y 1 give π/2.
		/// </summary>
		public static NumericAttribute CreateAngle(NumericAttribute x, NumericAttribute y)
		{
			return new BinaryFunction(y, x, Math.Atan2, AttributeKind.None, AttributeKind.Radian, UnitResolverBase.LengthProperty.Auto, "angle");
		}

		public static double Length(double x, double y)
		{
			return Math.Sqrt(x * x + y * y);
		}

		/// <summary>
		/// Euclidean length of (x, y), read and returned as kind None: x 3 and y 4 give 5.
		/// </summary>
		public static NumericAttribute CreateLength(NumericAttribute x, NumericAttribute y)
		{
			return new BinaryFunction(x, y, Length, AttributeKind.None, AttributeKind.None, UnitResolverBase.LengthProperty.Auto, "length");
		}

		/// <summary>
		/// Only arguments whose Type is -1 are cast to NumericAttribute. round, floor, ceiling and
		/// abs keep the argument's own kind, and Math.Round rounds halves to even, so 2.5 gives 2.
		/// An unknown name, a wrong argument count or a non-numeric argument falls through to NaN
		/// with kind None.
		/// </summary>
		public static StyleAttribute EvaluateMathFunction(StyleAttribute[] arguments, Tag function, IAttributeEvaluator evaluator, Object context)
		{
			switch (function.Name)
			{
				case "round":
					if (arguments.Length == 1 && arguments[0].Type == -1)
					{
						AttributeKind kind;
						double length = ((NumericAttribute)arguments[0]).GetValue(out kind, evaluator, context);
						return new LengthValue(Math.Round(length), kind);
					}
					break;
				case "floor":
					if (arguments.Length == 1 && arguments[0].Type == -1)
					{
						AttributeKind kind;
						double length = ((NumericAttribute)arguments[0]).GetValue(out kind, evaluator, context);
						return new LengthValue(Math.Floor(length), kind);
					}
					break;
				case "ceiling":
					if (arguments.Length == 1 && arguments[0].Type == -1)
					{
						AttributeKind kind;
						double length = ((NumericAttribute)arguments[0]).GetValue(out kind, evaluator, context);
						return new LengthValue(Math.Ceiling(length), kind);
					}
					break;
				case "abs":
					if (arguments.Length == 1 && arguments[0].Type == -1)
					{
						AttributeKind kind;
						double length = ((NumericAttribute)arguments[0]).GetValue(out kind, evaluator, context);
						return new LengthValue(Math.Abs(length), kind);
					}
					break;
				case "min":
					if (arguments.Length == 2 && arguments[0].Type == -1 && arguments[1].Type == -1)
					{
						// min and max convert the second argument into the first argument's kind
						// before comparing, and the result carries the first kind; a NaN second
						// value makes the result NaN.
						AttributeKind kind;
						double first = ((NumericAttribute)arguments[0]).GetValue(out kind, evaluator, context);
						double second = ((NumericAttribute)arguments[1]).GetLength(kind, evaluator, context);
						return new LengthValue(Math.Min(first, second), kind);
					}
					break;
				case "max":
					if (arguments.Length == 2 && arguments[0].Type == -1 && arguments[1].Type == -1)
					{
						AttributeKind kind;
						double first = ((NumericAttribute)arguments[0]).GetValue(out kind, evaluator, context);
						double second = ((NumericAttribute)arguments[1]).GetLength(kind, evaluator, context);
						return new LengthValue(Math.Max(first, second), kind);
					}
					break;
			}
			return new LengthValue(double.NaN, AttributeKind.None);
		}
	}
}
