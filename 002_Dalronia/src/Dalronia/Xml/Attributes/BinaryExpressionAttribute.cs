/*
 * Evaluates an arithmetic expression over length attributes. Each node holds an operator and two
 * operand attributes, and its value comes from asking the operands for their lengths recursively
 * and combining them. A null left operand makes the node a unary sign, which the constructor
 * accepts only for Subtract and Add, so every method checks for that null before touching the left
 * operand. Multiply and Divide read each operand with its own kind and scale the raw result by
 * factors from UnitMath.Convert. Add, Subtract and Modulo read both operands in one kind.
 * Formatting, equality and hashing all use the same three fields.
 */
using System;

namespace Dalronia.Xml.Attributes
{
	using ValueWriter = Dalronia.TextBuilder;
	using NameComparer = Dalronia.Utils;
	using StyleAttribute = Dalronia.Xml.Attributes.LengthAttribute;
    /// <summary>
    /// Represents binary metric
    /// </summary>
    public class BinaryExpressionAttribute : LengthAttribute
    {
        /// <summary>
        /// Operator applied by the evaluation methods; a value outside the five handled cases
        /// evaluates to NaN.
        /// </summary>
        readonly FillRule operation;
        /// <summary>
        /// Null only when the node is a unary sign.
        /// </summary>
        readonly LengthAttribute leftOperand;
        readonly LengthAttribute rightOperand;

        /// <summary>
        /// Initializes new binary metric
        /// </summary>
        /// <param name="left">left operand, may be null (in case of unary '-' or '+' operator)</param>
        /// <param name="operation">operator</param>
        /// <param name="right">right operand</param>
        public BinaryExpressionAttribute(LengthAttribute left, FillRule operation, LengthAttribute right)
        {
            // The Modulo, Multiply and Divide evaluation paths call leftOperand without a null
            // check, so they depend on this guard rejecting a null left operand for any operator
            // other than Subtract and Add.
            if (ReferenceEquals(left, null)) //null left operand only allowed in case of subtraction or addition (implicit unary sign)
            {
                switch (operation)
                {
                    case FillRule.Subtract:
                    case FillRule.Add:
                        break;
                    default:
                        throw new ArgumentNullException("left");
                }
            }
            // The right operand is used without a null check everywhere, including ToString,
            // Equals and GetHashCode.
            if (ReferenceEquals(right, null))
                throw new ArgumentNullException("right");
            this.leftOperand = left;
            this.operation = operation;
            this.rightOperand = right;
        }

        /// <summary>
        /// Metric length
        /// </summary>
        /// <param name="kind">kind of the requested length</param>
        /// <param name="evaluator">evaluator</param>
        /// <param name="context">evaluation context</param>
        /// <returns>metric length</returns>
        public override double GetLength(AttributeKind kind, IAttributeEvaluator evaluator, Object context)
        {
            switch (operation)
            {
                case FillRule.Subtract:
                    // Unary minus negates the right operand, so a right value of 5 in the
                    // requested kind yields -5; the binary form reads both sides in that same
                    // kind.
                    return (ReferenceEquals(leftOperand, null) ? -rightOperand.GetLength(kind, evaluator, context) : leftOperand.GetLength(kind, evaluator, context) - rightOperand.GetLength(kind, evaluator, context));
                case FillRule.Add:
                    return (ReferenceEquals(leftOperand, null) ? rightOperand.GetLength(kind, evaluator, context) : leftOperand.GetLength(kind, evaluator, context) + rightOperand.GetLength(kind, evaluator, context));
                case FillRule.Modulo:
                    return leftOperand.GetLength(kind, evaluator, context)%rightOperand.GetLength(kind, evaluator, context);
                case FillRule.Multiply:
                    AttributeKind left, right, mul;
                    // Each operand reports its value in its own kind. The first Convert call
                    // returns a factor and the combined kind mul for the product. The second
                    // returns the factor from mul to the requested kind, so operands 2 and 3 give
                    // 6 times both factors.
                    return leftOperand.GetLengthWithUnit(out left, evaluator, context) * rightOperand.GetLengthWithUnit(out right, evaluator, context) * UnitMath.Convert(left, right, operation, out mul, evaluator, context) * UnitMath.Convert(mul, kind, evaluator, context);
                case FillRule.Divide:
                    AttributeKind dividendKind, divisorKind, quotientKind;
                    // Same scheme as Multiply: the quotient's kind comes from the first Convert
                    // call and is then converted to the requested kind.
                    return leftOperand.GetLengthWithUnit(out dividendKind, evaluator, context) / rightOperand.GetLengthWithUnit(out divisorKind, evaluator, context) * UnitMath.Convert(dividendKind, divisorKind, operation, out quotientKind, evaluator, context) * UnitMath.Convert(quotientKind, kind, evaluator, context);
                default:
                    return Double.NaN;
            }
        }

        /// <summary>
        /// Metric value together with its kind
        /// </summary>
        /// <param name="kind">kind of the returned value</param>
        /// <param name="evaluator">evaluator</param>
        /// <param name="context">evaluation context</param>
        /// <returns>metric value</returns>
        public override double GetLengthWithUnit(out AttributeKind kind, IAttributeEvaluator evaluator, Object context)
        {
            switch (operation)
            {
                case FillRule.Subtract:
                    // The result kind is taken from the left operand, or from the right one for a
                    // unary sign. In the binary case the right operand is then read in that kind,
                    // so both terms share one unit before subtracting.
                    return (ReferenceEquals(leftOperand, null) ? -rightOperand.GetLengthWithUnit(out kind, evaluator, context) : leftOperand.GetLengthWithUnit(out kind, evaluator, context) - rightOperand.GetLength(kind, evaluator, context));
                case FillRule.Add:
                    return (ReferenceEquals(leftOperand, null) ? rightOperand.GetLengthWithUnit(out kind, evaluator, context) : leftOperand.GetLengthWithUnit(out kind, evaluator, context) + rightOperand.GetLength(kind, evaluator, context));
                case FillRule.Modulo:
                    return leftOperand.GetLengthWithUnit(out kind, evaluator, context)%rightOperand.GetLength(kind, evaluator, context);
                case FillRule.Multiply:
                    AttributeKind left, right;
                    // No second conversion is needed here: the combined kind from Convert is
                    // handed straight back to the caller through kind.
                    return leftOperand.GetLengthWithUnit(out left, evaluator, context) * rightOperand.GetLengthWithUnit(out right, evaluator, context) * UnitMath.Convert(left, right, operation, out kind, evaluator, context);
                case FillRule.Divide:
                    AttributeKind dividendKind, divisorKind;
                    return leftOperand.GetLengthWithUnit(out dividendKind, evaluator, context) / rightOperand.GetLengthWithUnit(out divisorKind, evaluator, context) * UnitMath.Convert(dividendKind, divisorKind, operation, out kind, evaluator, context);
                default:
                    // The out parameter must be assigned on every path, including the unhandled
                    // operator.
                    kind = AttributeKind.None;
                    return Double.NaN;
            }
        }

        /// <summary>
        /// Defined length
        /// </summary>
        public override double GetUnitLength(AttributeKind kind)
        {
            // Returns the first defined value, trying left before right. A left value is returned
            // unchanged whatever the operator. A right value is negated only for Subtract, so with
            // left NaN, right 4 and Subtract the result is -4.
            if (leftOperand != null)
            {
                double length;
                if (!Double.IsNaN(length = leftOperand.GetUnitLength(kind)))
                    return length;
            }
            if (rightOperand != null)
            {
                double length;
                if (!Double.IsNaN(length = rightOperand.GetUnitLength(kind)))
                    switch (operation)
                    {
                        case FillRule.Subtract:
                            return -length;
                        default:
                            return length;
                    }
            }
            return Double.NaN;
        }

        /// <summary>
        /// Writes a fully parenthesised infix form such as "(a - b)" or "(a mod b)"; a unary sign
        /// renders as "(-b)".
        /// </summary>
        public override void ToString(ValueWriter writer)
        {
            writer.Append("(");
            if (!ReferenceEquals(leftOperand, null))
            {
                leftOperand.ToString(writer);
                writer.Append(" ");
            }
            switch (operation)
            {
                case FillRule.Subtract:
                    writer.Append("-");
                    break;
                case FillRule.Add:
                    writer.Append("+");
                    break;
                case FillRule.Modulo:
                    writer.Append("mod");
                    break;
                case FillRule.Divide:
                    writer.Append("/");
                    break;
                case FillRule.Multiply:
                    writer.Append("*");
                    break;
            }
            // The space after the operator is written only in the binary case, so a sign stays
            // attached to its operand.
            if (!ReferenceEquals(leftOperand, null))
                writer.Append(" ");
            rightOperand.ToString(writer);
            writer.Append(")");
        }

        /// <summary>
        /// Determinates whether the instance is equal to the other.
        /// </summary>
        /// <param name="other">Binary metric</param>
        /// <returns>true if equal, false otherwise</returns>
        public bool Equals(BinaryExpressionAttribute other)
        {
            if (ReferenceEquals(other, null))
                return false;
            if (ReferenceEquals(other, this))
                return true;
            // The left operand may be null, so it is compared through NameComparer.Equals rather
            // than by an instance call. The right operand cannot be null after construction, so
            // its Equals is called directly.
            return NameComparer.Equals<StyleAttribute>(leftOperand, other.leftOperand) && Object.Equals(operation, other.operation) && rightOperand.Equals(other.rightOperand);
        }

        /// <summary>
        /// Determinates whether the instance is equal to the attribute.
        /// </summary>
        /// <param name="attribute">Attribute</param>
        /// <returns>true if equal, false otherwise</returns>
        public override bool Equals(LengthAttribute attribute)
        {
            // The as cast yields null for any other attribute type, and the typed overload returns
            // false for null.
            return Equals(attribute as BinaryExpressionAttribute);
        }

        /// <summary>
        /// Determinates whether the instance is equal to the obj.
        /// </summary>
        /// <param name="obj">Object</param>
        /// <returns>true if equal, false otherwise</returns>
        public override bool Equals(Object obj)
        {
            return Equals(obj as BinaryExpressionAttribute);
        }

        public override int GetHashCode()
        {
            // XORs the hashes of the same three fields Equals compares; the possibly null left
            // operand goes through NameComparer.
            return NameComparer.GetHashCode(leftOperand) ^ operation.GetHashCode() ^ rightOperand.GetHashCode();
        }

        /// <summary>
        /// Renders into a fresh builder through the writer overload, so both forms produce
        /// identical text.
        /// </summary>
        public override String ToString()
        {
            ValueWriter sb = new ValueWriter();
            ToString(sb);
            return sb.ToString();
        }
    }
}
