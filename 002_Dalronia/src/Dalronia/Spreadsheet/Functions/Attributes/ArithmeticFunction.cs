using System;
using System.Runtime.CompilerServices;
using Dalronia.Xml.Attributes;
using Dalronia.Formatting.DrawingShapes;
using Dalronia.Collections;
using Dalronia.n60E9;

namespace Dalronia.Spreadsheet.Functions.Attributes {
    class ArithmeticFunction : n2F9FAttribute {
        public const int Value = 2;
        public const int AddSubtract = 3;
        public const int MultiplyDivide = 4;
        public const int AddDivide = 5;
        public const int Abs = 6;
        public const int Min = 7;
        public const int Max = 8;
        public const int Conditional = 9;
        public const int Magnitude = 10;
        public const int Atan2 = 11;
        public const int Sin = 12;
        public const int Cos = 13;
        public const int CosineScale = 14;
        public const int SineScale = 15;
        public const int Sqrt = 16;
        public const int Clamp = 17;
        public const int Tan = 18;
        public static NameTable OperationMap = CreateOperationMap();
        readonly n2F9FAttribute first;
        readonly n2F9FAttribute second;
        readonly n2F9FAttribute third;
        /// <summary>
        /// Selects the switch case in GetLength. Operands a case doesn't read, such as second and
        /// third for Abs, are ignored.
        /// </summary>
        readonly int operation;

        public ArithmeticFunction(n2F9FAttribute first, n2F9FAttribute second, n2F9FAttribute third, int operation) {
            this.first = first;
            this.second = second;
            this.third = third;
            this.operation = operation;
        }

        static NameTable CreateOperationMap() {
            // These codes must stay equal to the constants above, since GetLength switches on the
            // literal numbers 2 to 18.
            NameTable result = new NameTable(Tan, false);
            result.n2242("val", 2);
            result.n2242("+-", 3);
            result.n2242("*/", 4);
            result.n2242("+/", 5);
            result.n2242("abs", 6);
            result.n2242("min", 7);
            result.n2242("max", 8);
            result.n2242("?:", 9);
            result.n2242("mod", Magnitude);
            result.n2242("at2", Atan2);
            result.n2242("sin", Sin);
            result.n2242("cos", Cos);
            result.n2242("cat2", CosineScale);
            result.n2242("sat2", SineScale);
            result.n2242("sqrt", Sqrt);
            result.n2242("pin", Clamp);
            result.n2242("tan", Tan);
            return result;
        }

        public override double GetLength(LengthUnit unit, n2FA3 context, Object state) {
            switch (operation) {
                case 2:
                    return first.GetLength(unit, context, state);
                case 3:
                    // Computes a + b - c; for example, 10, 5 and 3 give 12.
                    return (first.GetLength(unit, context, state) + second.GetLength(unit, context, state)) - third.GetLength(unit, context, state);
                case 4:
                    // Computes a * b / c. Double division doesn't throw, so a c of 0 gives an
                    // infinity or NaN; for example, 6, 4 and 3 give 8.
                    return ((first.GetLength(unit, context, state) * second.GetLength(unit, context, state)) / third.GetLength(unit, context, state));
                case 5:
                    return ((first.GetLength(unit, context, state) + second.GetLength(unit, context, state)) / third.GetLength(unit, context, state));
                case 6:
                    return Math.Abs(first.GetLength(unit, context, state));
                case 7:
                    return Math.Min(first.GetLength(unit, context, state), second.GetLength(unit, context, state));
                case 8:
                    return Math.Max(first.GetLength(unit, context, state), second.GetLength(unit, context, state));
                case 9:
                    // Only the chosen branch is evaluated, and an a of exactly 0 counts as not
                    // positive, so it picks c.
                    return first.GetLength(unit, context, state) > 0 ? second.GetLength(unit, context, state) : third.GetLength(unit, context, state);
                case 10:
                    // Gives the length of the vector (a, b, c); for example, 3, 4 and 12 give 13.
                    return Math.Sqrt(Math.Pow(first.GetLength(unit, context, state), 2) + Math.Pow(second.GetLength(unit, context, state), 2) + Math.Pow(third.GetLength(unit, context, state), 2));
                case 11:
                    // Uses Atan2 of b and a, so the result follows the quadrant given by the
                    // signs of a and b.
                    return Math.Atan2(second.GetLength(unit, context, state), first.GetLength(unit, context, state));
                case 12:
                    // b is an angle in the units that DrawingMlFormat.RadiansPerUnit converts to
                    // radians, and a scales the sine.
                    return first.GetLength(unit, context, state) * Math.Sin(DrawingMlFormat.RadiansPerUnit * second.GetLength(unit, context, state));
                case 13:
                    return first.GetLength(unit, context, state) * Math.Cos(DrawingMlFormat.RadiansPerUnit * second.GetLength(unit, context, state));
                case 14: {
                    double hypotenuse = third.GetLength(unit, context, state);
                    double catheter1 = second.GetLength(unit, context, state);
                    // When |c| is at most 1e-9 the result is a for a positive b and -a otherwise,
                    // including a b of 0.
                    if (Math.Abs(hypotenuse) <= 1e-9) {
                        return (catheter1 > 0) ? first.GetLength(unit, context, state) : -first.GetLength(unit, context, state);
                    }
                    // cos(atan(x)) is never negative, so the result keeps the sign of a; for
                    // example, a 10, b 3, c 4 give 10 * 0.6 = 6.
                    return first.GetLength(unit, context, state) * Math.Cos(Math.Atan(hypotenuse / catheter1));
                }
                case 15: {
                    double hypotenuse = third.GetLength(unit, context, state);
                    double catheter1 = second.GetLength(unit, context, state);
                    // When |b| is at most 1e-9 the result is a for a positive c and -a otherwise,
                    // so there is no division by a near-zero b.
                    if (Math.Abs(catheter1) <= 1e-9) {
                        return (hypotenuse > 0) ? first.GetLength(unit, context, state) : -first.GetLength(unit, context, state);
                    }
                    // sin(atan(c / b)) takes the sign of c / b; for example, a 10, b 3, c 4 give
                    // 8, and a b of -3 gives -8.
                    return first.GetLength(unit, context, state) * Math.Sin(Math.Atan(hypotenuse / catheter1));
                }
                case 16:
                    // Math.Sqrt returns NaN for a negative a.
                    return Math.Sqrt(first.GetLength(unit, context, state));
                case 17: {
                    double value = first.GetLength(unit, context, state);
                    double candidate = second.GetLength(unit, context, state);
                    // a is the lower bound and is checked first, so it wins when the bounds cross;
                    // for example, a 10, b 7, c 5 give 10.
                    if (candidate < value) {
                        return value;
                    }
                    // c is evaluated only when b is at least a; for example, a 0, b 15, c 10 give
                    // 10.
                    double upper = third.GetLength(unit, context, state);
                    if (candidate > upper) {
                        return upper;
                    }
                    return candidate;
                }
                case 18:
                    return first.GetLength(unit, context, state) * Math.Tan(DrawingMlFormat.RadiansPerUnit * second.GetLength(unit, context, state));
                default:
                    return double.NaN;
            }
        }

        public override double GetLengthAndContext(out LengthUnit unit, n2FA3 context, Object state) {
            // The out unit is always default(LengthUnit), and that same value is passed to
            // GetLength for every operand.
            unit = default(LengthUnit);
            return GetLength(unit, context, state);
        }

        public override Boolean Equals(n2F9FAttribute other) {
            // A null other, or one that isn't an ArithmeticFunction, returns false before any
            // field is compared.
            ArithmeticFunction val = other as ArithmeticFunction;
            if (val == null) {
                return false;
            }
            // The operation is compared first, then the operands in order; all four must match.
            return Utils.Equals<Int32>(operation, val.operation) && Utils.Equals<n2F9FAttribute>(first, val.first) && Utils.Equals<n2F9FAttribute>(second, val.second) && Utils.Equals<n2F9FAttribute>(third, val.third);
        }
    }
}
