/*
 * Holds one formula node: up to three operand attributes plus an operation code, evaluated as a
 * length. OperationNames turns a formula name into its code, and the constructor fixes the
 * operands and the code. GetLength evaluates the operands through their own GetLength calls, so
 * nested MathFunction operands form a tree evaluated from the leaves up. Most operations round
 * their result to a whole number.
 */
using System;

namespace Dalronia.Shapes.Attributes
{
	internal class MathFunction : Dalronia.Xml.Attributes.n4078Attribute
	{
		/// <summary>
		/// Operation codes; GetLength switches on the same literal values, so a changed constant
		/// must be changed in its case too.
		/// </summary>
		public const int ValueOp = 2;

		public const int SumOp = 3;

		public const int ProductOp = 4;

		public const int MidOp = 5;

		public const int Abs = 6;

		public const int Min = 7;

		public const int Max = 8;

		public const int IfOp = 9;

		public const int ModOp = 10;

		public const int Atan2 = 11;

		public const int Sin = 12;

		public const int Cos = 13;

		public const int CosAtan2Op = 14;

		public const int SinAtan2Op = 15;

		public const int Sqrt = 16;

		public const int SumAngleOp = 17;

		public const int EllipseOp = 18;

		public const int Tan = 19;

		/// <summary>
		/// Operands; which of them are read depends on the operation, and an operation never
		/// evaluates the ones it does not use.
		/// </summary>
		private readonly Dalronia.Xml.Attributes.n4078Attribute first;

		private readonly Dalronia.Xml.Attributes.n4078Attribute second;

		private readonly Dalronia.Xml.Attributes.n4078Attribute third;

		private readonly int operation;

		/// <summary>
		/// Maps formula names to the codes above; it is filled once by the static constructor.
		/// </summary>
		public static Dalronia.Collections.NameLookup OperationNames;

		/// <summary>
		/// One degree in radians (π/180) divided by 65536, so dividing a radian angle by it gives
		/// degrees scaled by 65536.
		/// </summary>
		private readonly double angleUnit = 0.017453292519943295 / Math.Pow(2.0, 16.0);

		public MathFunction()
		{
		}

		public MathFunction(Dalronia.Xml.Attributes.n4078Attribute first, Dalronia.Xml.Attributes.n4078Attribute second, Dalronia.Xml.Attributes.n4078Attribute third, int operation)
		{
			this.first = first;
			this.second = second;
			this.third = third;
			this.operation = operation;
		}

		static MathFunction()
		{
			OperationNames = new Dalronia.Collections.NameLookup(EllipseOp, false);
			OperationNames.n3363("val", ValueOp);
			OperationNames.n3363("sum", SumOp);
			OperationNames.n3363("product", ProductOp);
			// "product" and "prod" both map to ProductOp, so either spelling gives the same code.
			OperationNames.n3363("prod", ProductOp);
			OperationNames.n3363("mid", MidOp);
			OperationNames.n3363("abs", Abs);
			OperationNames.n3363("min", Min);
			OperationNames.n3363("max", Max);
			OperationNames.n3363("if", IfOp);
			OperationNames.n3363("mod", ModOp);
			OperationNames.n3363("atan2", Atan2);
			OperationNames.n3363("sin", Sin);
			OperationNames.n3363("cos", Cos);
			OperationNames.n3363("cosatan2", CosAtan2Op);
			OperationNames.n3363("sinatan2", SinAtan2Op);
			OperationNames.n3363("sqrt", Sqrt);
			OperationNames.n3363("sumangle", SumAngleOp);
			OperationNames.n3363("ellipse", EllipseOp);
			OperationNames.n3363("tan", Tan);
		}

		public override double GetLength(Dalronia.Xml.Attributes.LengthUnit unit, Dalronia.Xml.Attributes.LengthContext context, object owner)
		{
			// Any code outside 2 to 19, including the 0 left by the parameterless constructor,
			// yields NaN.
			switch (operation)
			{
			case 2:
				return first.GetLength(unit, context, owner);
			case 3:
				// first + second − third; e.g. 10, 4, 3 gives 11.
				return first.GetLength(unit, context, owner) + second.GetLength(unit, context, owner) - third.GetLength(unit, context, owner);
			case 4:
				// first × second ÷ third rounded to the nearest whole number: 3, 5, 2 gives
				// floor(7.5 + 0.5) = 8.
				return Math.Floor(first.GetLength(unit, context, owner) * second.GetLength(unit, context, owner) / third.GetLength(unit, context, owner) + 0.5);
			case 5:
				// Averages two operands and rounds through RoundHalfUp: 3 and 6 give (int)(4.5 +
				// 0.5) = 5.
				return RoundHalfUp((first.GetLength(unit, context, owner) + second.GetLength(unit, context, owner)) / 2.0);
			case 6:
				return Math.Abs(first.GetLength(unit, context, owner));
			case 7:
				return Math.Min(first.GetLength(unit, context, owner), second.GetLength(unit, context, owner));
			case 8:
				return Math.Max(first.GetLength(unit, context, owner), second.GetLength(unit, context, owner));
			case 9:
				// Picks second when first is strictly positive; zero or a negative value picks
				// third.
				if (first.GetLength(unit, context, owner) > 0.0)
				{
					return second.GetLength(unit, context, owner);
				}
				return third.GetLength(unit, context, owner);
			case 10:
				// Square root of the sum of the three squared operands, rounded; 3, 4, 0 gives 5.
				return Math.Floor(Math.Sqrt(Math.Pow(first.GetLength(unit, context, owner), 2.0) + Math.Pow(second.GetLength(unit, context, owner), 2.0) + Math.Pow(third.GetLength(unit, context, owner), 2.0)) + 0.5);
			case 11:
				// second is y and first is x; x = 1, y = 1 gives (π/4) ÷ angleUnit = 45 × 65536 =
				// 2949120.
				return Math.Floor(Math.Atan2(second.GetLength(unit, context, owner), first.GetLength(unit, context, owner)) / angleUnit + 0.5);
			case 12:
				// The angle operand is read in unit n4098 with owner n44CE and divided by 65536
				// before Math.Sin; first scales the result, which is then rounded.
				return Math.Floor(first.GetLength(unit, context, owner) * Math.Sin(second.GetLength(Dalronia.Xml.Attributes.LengthUnit.n4098, context, Dalronia.Drawing.n44C9.n44CD.n44CE) / 65536.0) + 0.5);
			case 13:
				return Math.Floor(first.GetLength(unit, context, owner) * Math.Cos(second.GetLength(Dalronia.Xml.Attributes.LengthUnit.n4098, context, Dalronia.Drawing.n44C9.n44CD.n44CE) / 65536.0) + 0.5);
			case 14:
				// third is y and second is x for the inner atan2, and first scales the cosine: 10,
				// 3, 4 gives round(10 × 0.6) = 6.
				return Math.Floor(first.GetLength(unit, context, owner) * Math.Cos(Math.Atan2(third.GetLength(unit, context, owner), second.GetLength(unit, context, owner))) + 0.5);
			case 15:
				return Math.Floor(first.GetLength(unit, context, owner) * Math.Sin(Math.Atan2(third.GetLength(unit, context, owner), second.GetLength(unit, context, owner))) + 0.5);
			case 16:
				return RoundHalfUp(Math.Sqrt(first.GetLength(unit, context, owner)));
			case 17:
				// Sumangle adds the second operand and subtracts the third, both scaled by 65536, to
				// the first, so whole angle units become fixed-point.
				return first.GetLength(unit, context, owner) + second.GetLength(unit, context, owner) * 65536.0 - third.GetLength(unit, context, owner) * 65536.0;
			case 18:
				// third × √(1 − (first ÷ second)²), rounded; 3, 5, 10 gives round(10 × 0.8) = 8.
				return Math.Floor(third.GetLength(unit, context, owner) * Math.Sqrt(1.0 - Math.Pow(first.GetLength(unit, context, owner) / second.GetLength(unit, context, owner), 2.0)) + 0.5);
			case 19:
				// The angle operand is read in the same unit and with the same owner as for sin
				// and cos, and is passed straight to Math.Tan.
				return Math.Floor(first.GetLength(unit, context, owner) * Math.Tan(second.GetLength(Dalronia.Xml.Attributes.LengthUnit.n4098, context, Dalronia.Drawing.n44C9.n44CD.n44CE)) + 0.5);
			default:
				return double.NaN;
			}
		}

		public override double GetLengthAndUnit(out Dalronia.Xml.Attributes.LengthUnit unit, Dalronia.Xml.Attributes.LengthContext context, object owner)
		{
			// The out unit is always the default LengthUnit, and the formula is evaluated in that
			// unit.
			Dalronia.Xml.Attributes.LengthUnit defaultUnit = (unit = default(Dalronia.Xml.Attributes.LengthUnit));
			return GetLength(defaultUnit, context, owner);
		}

		private static double RoundHalfUp(double value)
		{
			// Adds 0.5 and truncates toward zero: 2.5 becomes 3, while -2.5 becomes (int)-2.0 =
			// -2.
			return (int)(value + 0.5);
		}

		public override bool Equals(Dalronia.Xml.Attributes.n4078Attribute other)
		{
			if (!(other is MathFunction function))
			{
				return false;
			}
			// Two functions are equal when the operation code and all three operands match under
			// Utils.Equals.
			if (Utils.Equals(operation, function.operation) && Utils.Equals(first, function.first) && Utils.Equals(second, function.second))
			{
				return Utils.Equals(third, function.third);
			}
			return false;
		}
	}
}
