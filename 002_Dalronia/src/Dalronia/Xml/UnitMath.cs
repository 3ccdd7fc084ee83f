/*
 * Converts between measurement units and builds unit-aware function expressions for attribute
 * values. A static factor table, filled once in the static constructor, holds the multiplier from
 * each unit index to each other; GetFactor reads it, and Convert and ConvertFallback fall back to
 * it when no evaluator is supplied and defer to the evaluator otherwise. The sin, cos, angle and
 * length helpers wrap operands in private UnaryFunction and BinaryFunction nodes that evaluate
 * lazily. Each node reads its operands in a fixed input unit under its own argument context, then
 * scales the result from its output unit into the requested one through Convert. EvaluateFunction
 * applies rounding, abs, min and max by tag name to already-parsed arguments.
 */
using System;
using System.Text;
using Dalronia.Drawing;
using Dalronia.Xml.Attributes;
using Dalronia.Xml.Attributes.Functions;

namespace Dalronia.Xml
{
	using ValueAttribute = Dalronia.Xml.IAttribute;
    using ConversionMode = Dalronia.Xml.Attributes.FillRule;
    using FunctionBase = Dalronia.Xml.Attributes.Functions.NamedFunction;
    static class UnitMath
    {
        /// <summary>
        /// Indexed [from][to] by the integer value of AttributeKind: multiplying a value in unit
        /// from by factors[from][to] gives it in unit to, and NaN marks a pair with no fixed ratio.
        /// </summary>
        private static readonly double[][] factors;
        static UnitMath()
        {
            // The table is 13 by 13, matching the bounds GetFactor checks.
            factors = Utils.CreateJaggedArray(13, 13, double.NaN);
            factors[0][3] = double.NaN;
            // Column 3 is the base for indices 1 to 6; each entry says how many base units make
            // one unit of that row, e.g. 72 / 25.4 ≈ 2.835.
            factors[1][3] = 72 / 25.4;
            factors[2][3] = 72 / 2.54;
            factors[3][3] = 1;
            factors[4][3] = 0.7443;
            factors[5][3] = 72;
            factors[6][3] = 12;
            
            // Column 9 is the base for indices 8 and 10, using the ratios 180 / π ≈ 57.30 (degrees
            // per radian) and 9 / 10 (degrees per grad).
            factors[8][9] = 180 / Math.PI;
            factors[10][9] = 9.0 / 10.0;
            // The loop below stops at index 10, so rows and columns 11 and 12 are never filled by
            // it.
            factors[11][9] = double.NaN;
            factors[12][9] = double.NaN;

			// Fills indices 0 to 10 in one pass: the diagonal, then each upper cell i < j from the
			// shared base, then its mirror as the reciprocal. The diagonal is set before the inner
			// loop because factors[9][9] = 1 is read when i = 9 computes factors[9][10].
			for (int i = 0; i < 11; ++i)
			{
				factors[i][i] = 1;
				for (int j = i + 1; j < 11; ++j)
				{
					// Columns 3 and 9 are the bases themselves, so they are not recomputed from themselves.
					if (j != 3 && j != 9)
					{
						// Only pairs with both indices below 8 share base 3; a pair that reaches
						// index 8 or above goes through column 9, where rows below 8 are given no
						// ratio here.
						if (i < 8 && j < 8)
						{
							// Example: factors[1][2] = (72 / 25.4) / (72 / 2.54) = 0.1, and the
							// mirror step below then gives factors[2][1] = 10.
							factors[i][j] = factors[i][3] / factors[j][3];
						}
						else
						{
							factors[i][j] = factors[i][9] / factors[j][9];
						}
					}
					// For j = 3 or 9 this is the only write, turning the preset column into its
					// row, e.g. factors[3][1] = 25.4 / 72.
					factors[j][i] = 1 / factors[i][j];
				}
			}
        }

		/// <summary>
		/// Casts both kinds to their integer values; anything outside 0..12 yields NaN rather than
		/// an index exception.
		/// </summary>
		public static double GetFactor(AttributeKind fromUnit, AttributeKind toUnit)
        {

            int from = (int)fromUnit;
			int to = (int)toUnit;
			if (from >= 0 && from < 13 && to >= 0 && to < 13)
			{
				return factors[from][to];
			}

			return double.NaN;
		}

        /// <summary>
        /// With an evaluator, the evaluator alone decides the factor. Without one, Percent is not
        /// looked up in the table: context must then hold a boxed double, which is returned as a
        /// fraction (50 gives 0.5) whatever toUnit is, and a context of another type throws
        /// InvalidCastException on the unbox.
        /// </summary>
        public static double Convert(AttributeKind fromUnit, AttributeKind toUnit, IAttributeEvaluator evaluator, object context)
        {
	        if (ReferenceEquals(evaluator, null))
	        {
		        if (fromUnit != AttributeKind.Percent)
		        {
			        return GetFactor(fromUnit, toUnit);
		        }
				double percent = (double)context;
				return 0.01 * percent;
			}

			return evaluator.GetScaledValue(fromUnit, toUnit, context);
		}

		/// <summary>
		/// Returns the factor to apply to the operand pair and reports the unit of the combined
		/// result through resultUnit; without an evaluator the table-based rules in ConvertFallback
		/// decide both.
		/// </summary>
		public static double Convert(AttributeKind left, AttributeKind right, ConversionMode mode, out AttributeKind resultUnit, IAttributeEvaluator evaluator, object context)
        {
			if (!ReferenceEquals(evaluator, null))
			{
				return evaluator.GetOperandValue(left, right, mode, out resultUnit, context);
			}

            return ConvertFallback(left, right, mode, out resultUnit, evaluator, context);
        }

		/// <summary>
		/// Comparisons with 0 test the enum's zero value. Multiply by a zero-valued unit adopts the
		/// other unit with factor 1. Divide cancels equal units to None, keeps left over a
		/// zero-valued divisor, and for two units both within 1..6 returns their ratio as a
		/// unitless number via Convert, e.g. factors[1][2] = 0.1 for indices 1 and 2 when evaluator
		/// is null and left is not Percent. Every other combination, including any other mode,
		/// gives None and NaN.
		/// </summary>
		public static double ConvertFallback(AttributeKind left, AttributeKind right, ConversionMode mode, out AttributeKind resultUnit, IAttributeEvaluator evaluator, object context)
        {
			if (mode == ConversionMode.Multiply)
			{
				if (left == 0)
				{
					resultUnit = right;
					return 1;
				}
				if (right == 0)
				{
					resultUnit = left;
					return 1;
				}
			}
			if (mode == ConversionMode.Divide)
			{
				if (left == right)
				{
					resultUnit = AttributeKind.None;
					return 1;
				}
				if (right == 0)
				{
					resultUnit = left;
					return 1;
				}
				if ((int)right > 0 && (int)left > 0 && right < (AttributeKind)7 && left < (AttributeKind)7)
				{
					resultUnit = AttributeKind.None;
					return Convert(left, right, evaluator, context);
				}
			}
			resultUnit = AttributeKind.None;
			return double.NaN;
		}

        #region class Math
        /// <summary>
        /// Computes the angle between two vectors.
        /// </summary>
        /// <returns>Angle between vectors</returns>
        public static double SignedAngleBetween(double x1, double y1, double x2, double y2)
        {
            // The product of both vector lengths; if either vector is zero there is no direction,
            // so 0 is returned instead of dividing by zero.
            double norm = Math.Sqrt(x1*x1 + y1*y1) *
                            Math.Sqrt(x2*x2 + y2*y2);
            if (norm == 0)
            {
                return 0;
            }

            // Rounding can push the cosine slightly past ±1, where Math.Acos returns NaN, so it is
            // clamped first. The sign is positive only when x1*y2 > y1*x2, so the result lies in
            // [-π, π], and parallel or opposite vectors take the negative branch, giving -0 or -π.
            double cos = (x1*x2 + y1*y2)/norm;
            return (x1*y2 - y1*x2 > 0 ? 1 : -1) *
                        Math.Acos(Math.Min(1, Math.Max(-1, cos)));
        }
        #endregion

        /// <summary>
        /// Maps each kind to its unit suffix; None and any kind not listed return the empty string.
        /// </summary>
        public static string ToString(AttributeKind unit)
        {
			switch(unit)
			{
				case AttributeKind.None:
					return string.Empty;
				case AttributeKind.Millimeter:
					return "mm";
				case AttributeKind.Centimeter:
					return "cm";
				case AttributeKind.Scale:
					return "pt";
				case AttributeKind.Factor:
					return "px";
				case AttributeKind.Inch:
					return "in";
				case AttributeKind.Pica:
					return "pc";
				case AttributeKind.Percent:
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
			}
			return string.Empty;
		}

		#region Функции
		// The operand of sin and cos is an angle, read in the renderers' angle context (the VML renderer's
		// LengthProperty.Auto, the drawing context's CoordinateType.Angle).
		public static Dalronia.Xml.Attributes.LengthAttribute Sin(Dalronia.Xml.Attributes.LengthAttribute a)
        {
            // The operand is read in radians under the angle context, and the result carries no
            // unit, so Convert scales it from None into whatever unit the caller asks for.
            return new UnaryFunction(a, Math.Sin, AttributeKind.Radian, AttributeKind.None, UnitResolverBase.LengthProperty.Auto, "sin");
        }

		public static Dalronia.Xml.Attributes.LengthAttribute Cos(Dalronia.Xml.Attributes.LengthAttribute a)
        {
            return new UnaryFunction(a, Math.Cos, AttributeKind.Radian, AttributeKind.None, UnitResolverBase.LengthProperty.Auto, "cos");
        }

        /// <summary>
        /// The arguments are passed as (y, x) so the operation computes Math.Atan2(y, x); both are
        /// read unitless and the angle comes out in radians. Because of this order, the node prints
        /// as angle(y, x).
        /// </summary>
        public static Dalronia.Xml.Attributes.LengthAttribute Angle(Dalronia.Xml.Attributes.LengthAttribute x, Dalronia.Xml.Attributes.LengthAttribute y)
        {
            return new BinaryFunction(y, x, Math.Atan2, AttributeKind.None, AttributeKind.Radian, ViewportBase.UnitContext.Default, "angle");
        }

        /// <summary>
        /// Euclidean length, e.g. (3, 4) gives 5; it is the operation behind Magnitude.
        /// </summary>
        public static double Length(double x, double y)
        {
            return Math.Sqrt(x * x + y * y);
		}

		public static Dalronia.Xml.Attributes.LengthAttribute Magnitude(Dalronia.Xml.Attributes.LengthAttribute x, Dalronia.Xml.Attributes.LengthAttribute y)
        {
            // Both operands and the result are unitless, read in the default viewport context.
            return new BinaryFunction(x, y, Length, AttributeKind.None, AttributeKind.None, ViewportBase.UnitContext.Default, "length");
        }
        #endregion

		/// <summary>
		/// Only arguments whose Type is -1 are cast to Dalronia.Xml.Attributes.LengthAttribute. A wrong name, argument
		/// count or type falls through to a unitless NaN.
		/// </summary>
		public static ValueAttribute EvaluateFunction(ValueAttribute[] arguments, Tag tag, IAttributeEvaluator evaluator, object context)
		{
            AttributeKind unit;
            // The first argument's own unit is kept on the result. For min and max the second
            // argument is asked for its length in that unit, so both values are compared in a
            // common unit.
            switch(tag.Name)
			{
                case "round":
					if (arguments.Length == 1 && arguments[0].Type == -1)
                    {
                        // Math.Round without a mode rounds halves to even, so 2.5 becomes 2 and
                        // 3.5 becomes 4.
                        var val = ((Dalronia.Xml.Attributes.LengthAttribute)arguments[0]).GetLengthWithUnit(out unit, evaluator, context);
                        return new Dalronia.Xml.Attributes.NumberAttribute(Math.Round(val), unit);
                    }
                    break;
                case "floor":
                    if (arguments.Length == 1 && arguments[0].Type == -1)
                    {
                        var val = ((Dalronia.Xml.Attributes.LengthAttribute)arguments[0]).GetLengthWithUnit(out unit, evaluator, context);
                        return new Dalronia.Xml.Attributes.NumberAttribute(Math.Floor(val), unit);
                    }
                    break;
                case "ceiling":
                    if (arguments.Length == 1 && arguments[0].Type == -1)
                    {
                        var val = ((Dalronia.Xml.Attributes.LengthAttribute)arguments[0]).GetLengthWithUnit(out unit, evaluator, context);
                        return new Dalronia.Xml.Attributes.NumberAttribute(Math.Ceiling(val), unit);
                    }
                    break;
                case "abs":
                    if (arguments.Length == 1 && arguments[0].Type == -1)
                    {
                        var val = ((Dalronia.Xml.Attributes.LengthAttribute)arguments[0]).GetLengthWithUnit(out unit, evaluator, context);
                        return new Dalronia.Xml.Attributes.NumberAttribute(Math.Abs(val), unit);
                    }
                    break;
                case "min":
                    if (arguments.Length == 2 && arguments[0].Type == -1 && arguments[1].Type == -1)
                    {
                        var val0 = ((Dalronia.Xml.Attributes.LengthAttribute)arguments[0]).GetLengthWithUnit(out unit, evaluator, context);
                        var val1 = ((Dalronia.Xml.Attributes.LengthAttribute)arguments[1]).GetLength(unit, evaluator, context);
                        return new Dalronia.Xml.Attributes.NumberAttribute(Math.Min(val0, val1), unit);
                    }
                    break;
                case "max":
                    if (arguments.Length == 2 && arguments[0].Type == -1 && arguments[1].Type == -1)
                    {
                        var val0 = ((Dalronia.Xml.Attributes.LengthAttribute)arguments[0]).GetLengthWithUnit(out unit, evaluator, context);
                        var val1 = ((Dalronia.Xml.Attributes.LengthAttribute)arguments[1]).GetLength(unit, evaluator, context);
                        return new Dalronia.Xml.Attributes.NumberAttribute(Math.Max(val0, val1), unit);
                    }
                    break;
            }
            return new Dalronia.Xml.Attributes.NumberAttribute(double.NaN, AttributeKind.None);
        }

        /// <summary>
        /// Expression node that applies a one-argument operation each time a length is requested,
        /// rather than storing a computed number.
        /// </summary>
        private class UnaryFunction : Dalronia.Xml.Attributes.LengthAttribute
        {
            private readonly Dalronia.Xml.Attributes.LengthAttribute operand;
            private readonly FunctionBase.UnaryOperation operation;
            private readonly AttributeKind inputUnit;
            private readonly AttributeKind outputUnit;
            private readonly string name;
            /// <summary>
            /// Context used when reading the operand in place of the caller's context, so the
            /// operand is resolved in the function's own context, such as the angle context for
            /// sin.
            /// </summary>
            private readonly object argumentContext;

            public UnaryFunction(Dalronia.Xml.Attributes.LengthAttribute operand, FunctionBase.UnaryOperation operation, AttributeKind inputUnit, AttributeKind outputUnit, object argumentContext, string name)
            {
                this.operand = operand;
                this.operation = operation;
                this.inputUnit = inputUnit;
                this.outputUnit = outputUnit;
                this.name = name;
                this.argumentContext = argumentContext;
            }

            public override double GetLength(AttributeKind unit, IAttributeEvaluator evaluator, object context)
            {
                // Reads the operand in inputUnit, applies the operation, then scales from
                // outputUnit into the requested unit; a NaN factor from Convert makes the whole
                // result NaN.
                return this.operation(this.operand.GetLength(inputUnit, evaluator, this.argumentContext)) *
                            UnitMath.Convert(this.outputUnit, unit, evaluator, context);
            }

            public override double GetLengthWithUnit(out AttributeKind unit, IAttributeEvaluator evaluator, object context)
            {
                // Skips conversion and reports outputUnit, so callers such as EvaluateFunction
                // keep the function's natural unit.
                unit = this.outputUnit;
                return this.operation(this.operand.GetLength(inputUnit, evaluator, this.argumentContext));
            }

            public override void ToString(TextBuilder builder)
            {
                builder.Append(name);
                builder.Append("(");
                operand.ToString(builder);
                builder.Append(")");
            }

            public override bool Equals(Dalronia.Xml.Attributes.LengthAttribute other)
            {
                UnaryFunction function = other as UnaryFunction;
                // Only name and operand are compared; the delegate, units and context are not.
                return function != null &&
                        Utils.Equals(this.name, function.name) &&
                            Utils.Equals(this.operand, function.operand);
            }
        }

        /// <summary>
        /// Two-operand counterpart of UnaryFunction: both operands are read in the same inputUnit
        /// and argument context before the operation combines them.
        /// </summary>
        private class BinaryFunction : Dalronia.Xml.Attributes.LengthAttribute
        {
            private readonly Dalronia.Xml.Attributes.LengthAttribute first;
            private readonly Dalronia.Xml.Attributes.LengthAttribute second;
            private readonly BinaryOperation operation;
            private readonly AttributeKind inputUnit;
            private readonly AttributeKind outputUnit;
            private readonly string name;
            private readonly object argumentContext;

            public BinaryFunction(
                Dalronia.Xml.Attributes.LengthAttribute first,
                Dalronia.Xml.Attributes.LengthAttribute second, 
                BinaryOperation operation,
                AttributeKind inputUnit, AttributeKind outputUnit,
                object argumentContext,
                string name)
            {
                this.first = first;
                this.second = second;
                this.operation = operation;
                this.inputUnit = inputUnit;
                this.outputUnit = outputUnit;
                this.name = name;
                this.argumentContext = argumentContext;
            }

            public override double GetLength(AttributeKind unit, IAttributeEvaluator evaluator, object context)
            {
                // Evaluates first, then second, and multiplies by the Convert factor, following
                // the same rules as UnaryFunction.GetLength.
                return this.operation(this.first.GetLength(inputUnit, evaluator, this.argumentContext), 
                            this.second.GetLength(inputUnit, evaluator, this.argumentContext)) *
                            UnitMath.Convert(this.outputUnit, unit, evaluator, context);
            }

            public override double GetLengthWithUnit(out AttributeKind unit, IAttributeEvaluator evaluator, object context)
            {
                unit = this.outputUnit;
                return this.operation(this.first.GetLength(inputUnit, evaluator, this.argumentContext), 
                                this.second.GetLength(inputUnit, evaluator, this.argumentContext));
            }
            
            public override void ToString(TextBuilder builder)
            {
                // Prints name(first, second) in stored order, which for Angle is y then x.
                builder.Append(name);
                builder.Append("(");
                first.ToString(builder);
                builder.Append(", ");
                second.ToString(builder);
                builder.Append(")");
            }

            public override bool Equals(Dalronia.Xml.Attributes.LengthAttribute other)
            {
                BinaryFunction function = other as BinaryFunction;
                // Operand order matters, so nodes with swapped operands compare unequal.
                return function != null && 
                        Utils.Equals(this.name, function.name) &&
                        Utils.Equals(this.first, function.first) &&
                            Utils.Equals(this.second, function.second);
            }

            /// <summary>
            /// Signature shared by Math.Atan2 and Length, so both can be passed as method groups.
            /// </summary>
            public delegate double BinaryOperation(double first, double second);
        }
    }
}
