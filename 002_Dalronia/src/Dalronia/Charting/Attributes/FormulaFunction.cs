/*
 * Evaluates a formula node as a length by combining up to three operand length attributes
 * according to an operation code. Each operand is evaluated recursively through GetLength with the
 * same evaluator and context, so formulas can nest into trees. The static OperationNames table
 * maps text names to those codes. Several cases round their results to whole numbers, and angles
 * are exchanged in 1/65536-degree units. Equality compares the code and all three operands.
 */
using System;
using Dalronia.Collections;
using Dalronia.Drawing;
using Dalronia.Xml.Attributes;

// ReSharper disable once CheckNamespace
namespace Dalronia.Charting.Attributes
{
	internal class FormulaFunction : LengthAttribute
	{
		public const int Value = 2;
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
		/// Each case reads only the operands it needs; for example, val, abs and sqrt read first
		/// alone.
		/// </summary>
		private readonly LengthAttribute first, second, third;
		private readonly int operation;
		/// <summary>
		/// Radians per 1/65536 degree: dividing a radian angle by it gives those units, and
		/// multiplying by it turns them back into radians.
		/// </summary>
		private readonly double fixedDegreeUnit = 0.017453292519943295 / Math.Pow(2.0, 16.0);

		public FormulaFunction()
		{
		}

		public FormulaFunction(LengthAttribute first, LengthAttribute second, LengthAttribute third, int operation)
		{
			this.first = first;
			this.second = second;
			this.third = third;
			this.operation = operation;
		}

		public static TagTable OperationNames;

		static FormulaFunction()
		{
			// Both product and prod map to code 4, and every other name maps to its own code.
			OperationNames = new TagTable(Ellipse, false);
			OperationNames.Add("val", 2);
			OperationNames.Add("sum", 3);
			OperationNames.Add("product", 4);
			OperationNames.Add("prod", 4);
			OperationNames.Add("mid", 5);
			OperationNames.Add("abs", 6);
			OperationNames.Add("min", 7);
			OperationNames.Add("max", 8);
			OperationNames.Add("if", 9);
			OperationNames.Add("mod", Mod);
			OperationNames.Add("atan2", Atan2);
			OperationNames.Add("sin", Sin);
			OperationNames.Add("cos", Cos);
			OperationNames.Add("cosatan2", CosAtan2);
			OperationNames.Add("sinatan2", SinAtan2);
			OperationNames.Add("sqrt", Sqrt);
			OperationNames.Add("sumangle", SumAngle);
			OperationNames.Add("ellipse", Ellipse);
			OperationNames.Add("tan", Tan);
		}

		public override double GetLength(AttributeKind kind, IAttributeEvaluator evaluator, object context)
		{
			// The case labels are the numeric values of the constants above.
			switch (operation)
			{
				case 2:
					return first.GetLength(kind, evaluator, context);
				case 3:
					return first.GetLength(kind, evaluator, context) + second.GetLength(kind, evaluator, context) -
					       third.GetLength(kind, evaluator, context);
				case 4:
					// The ratio first*second/third is rounded half up, e.g. 7, 3 and 2 give
					// floor(10.5 + 0.5) = 11; a zero third yields an infinity or NaN rather than
					// an exception.
					return Math.Floor(
						first.GetLength(kind, evaluator, context)*second.GetLength(kind, evaluator, context)/
						third.GetLength(kind, evaluator, context) + 0.5);
				case 5:
					// Round truncates toward zero after adding 0.5, so 3 and 4 give 4, but -3 and
					// -4 give -3.
					return Round((first.GetLength(kind, evaluator, context) + second.GetLength(kind, evaluator, context))/2.0);
				case 6:
					return Math.Abs(first.GetLength(kind, evaluator, context));
				case 7:
					return Math.Min(first.GetLength(kind, evaluator, context), second.GetLength(kind, evaluator, context));
				case 8:
					return Math.Max(first.GetLength(kind, evaluator, context), second.GetLength(kind, evaluator, context));
				case 9:
					// Only the chosen branch is evaluated, and both zero and NaN choose third.
					return first.GetLength(kind, evaluator, context) > 0
						? second.GetLength(kind, evaluator, context)
						: third.GetLength(kind, evaluator, context);
				case 10:
					// Returns the rounded Euclidean length of the three operands, e.g. 2, 3 and 6
					// give sqrt(49) = 7.
					return Math.Floor(
						Math.Sqrt(Math.Pow(first.GetLength(kind, evaluator, context), 2.0) +
						          Math.Pow(second.GetLength(kind, evaluator, context), 2.0) +
						          Math.Pow(third.GetLength(kind, evaluator, context), 2.0)) + 0.5);
				case 11:
					// Gives the angle of the point (first, second) in 1/65536 degrees, e.g. (1, 1)
					// is 45 degrees, which gives 2949120.
					return Math.Floor(Math.Atan2(second.GetLength(kind, evaluator, context), first.GetLength(kind, evaluator, context))/
					                  fixedDegreeUnit + 0.5);
				// The angle operand is evaluated with the default kind and origin, not the
				// caller's. Its value is converted from 1/65536-degree units to radians before Math.Sin.
				case 12:
					// For example, first 100 and an angle of 5898240, which is 90 degrees, give
					// 100.
					return Math.Floor(first.GetLength(kind, evaluator, context)*
					                  Math.Sin(second.GetLength(AttributeKind.Default, evaluator, ViewportBase.Origin.Default)*fixedDegreeUnit) + 0.5);
				case 13:
					return Math.Floor(first.GetLength(kind, evaluator, context)*
					                  Math.Cos(second.GetLength(AttributeKind.Default, evaluator, ViewportBase.Origin.Default)*fixedDegreeUnit) + 0.5);
				case 14:
					// Atan2 feeds cos directly in radians, so no unit conversion is needed; first
					// 100, second 3 and third 4 give 100 * 0.6 = 60.
					return
						Math.Floor(first.GetLength(kind, evaluator, context)*
						           Math.Cos(Math.Atan2(third.GetLength(kind, evaluator, context),
							           second.GetLength(kind, evaluator, context))) + 0.5);
				case 15:
					// The same inputs give 100 * 0.8 = 80 for the sine.
					return
						Math.Floor(first.GetLength(kind, evaluator, context)*
						           Math.Sin(Math.Atan2(third.GetLength(kind, evaluator, context),
							           second.GetLength(kind, evaluator, context))) + 0.5);
				case 16:
					// For example, 10 gives sqrt 3.16, which rounds to 3.
					return Round(Math.Sqrt(first.GetLength(kind, evaluator, context)));
				// Second times 65536 is added to first and third times 65536 is subtracted,
				// e.g. (10, 1, 2) -> -65526.
				case 17:
					return first.GetLength(kind, evaluator, context) + second.GetLength(kind, evaluator, context)*65536.0 -
					       third.GetLength(kind, evaluator, context)*65536.0;
				case 18:
					// Scales an ellipse ordinate by third: 3, 5 and 100 give 100 * sqrt(1 - 0.36)
					// = 80, and a first larger in magnitude than second gives NaN.
					return
						Math.Floor(third.GetLength(kind, evaluator, context)*
						           Math.Sqrt(1.0 -
						                     Math.Pow(
							                     first.GetLength(kind, evaluator, context)/second.GetLength(kind, evaluator, context), 2.0)) + 0.5);
				// The angle is evaluated in the default context and converted to radians before Math.Tan.
				case 19:
					return Math.Floor(first.GetLength(kind, evaluator, context)*
					                  Math.Tan(second.GetLength(AttributeKind.Default, evaluator, ViewportBase.Origin.Default)*fixedDegreeUnit) + 0.5);
				default:
					// Reached for unknown codes, including 0, which the parameterless constructor
					// leaves in operation.
					return double.NaN;
			}
		}

		public override double GetLengthWithUnit(out AttributeKind kind, IAttributeEvaluator evaluator, object context)
		{
			// The assignment sets the out kind to Default and passes that same kind down, so the
			// operands are evaluated as default-kind lengths.
			return GetLength(kind = AttributeKind.Default, evaluator, context);
		}

		private static double Round(double value)
		{
			// The int cast truncates toward zero, so this rounds half up only for non-negative
			// values.
			return (int) (value + 0.5);
		}

		public override bool Equals(LengthAttribute other)
		{
			var function = other as FormulaFunction;
			if (function == null)
				return false;
			// The operation code is compared first, so nodes with different operations are unequal
			// before any operand is compared.
			return Utils.Equals<int>(operation, function.operation) &&
			       Utils.Equals<LengthAttribute>(first, function.first) &&
			       Utils.Equals<LengthAttribute>(second, function.second) &&
			       Utils.Equals<LengthAttribute>(third, function.third);
		}
	}
}
