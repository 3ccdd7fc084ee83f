/*
 * Combines two length expressions with one of five CollectionAction codes, which it reads as
 * subtraction (Replace), addition (Add), remainder (Clear), multiplication (Remove) and division
 * (Move). Each result is computed on demand by evaluating both operands with the same evaluator
 * and parameter. Replace and Add also accept a null left operand and then act as unary minus and
 * plus on the right operand. Multiplication and division work on values in each operand's own unit
 * and take the combined unit and factor from UnitMath.Convert.
 */
using System;

namespace Dalronia.Xml.Attributes {
	
	
	
	internal class BinaryOperation : LengthAttribute {
		
		private readonly CollectionAction operation;
		
		private readonly LengthAttribute left;
		
		private readonly LengthAttribute right;
		
		public BinaryOperation(LengthAttribute left, CollectionAction operation, LengthAttribute right) {
			// Only Replace and Add may have no left operand; every other operation needs both, and
			// right is required in all cases.
			if (ReferenceEquals(left, null))
			{	
				switch (operation)
				{
					case CollectionAction.Replace:
					case CollectionAction.Add:
						break;
						
					default:
						throw new ArgumentNullException("left");
				}
			}
			if (ReferenceEquals(right, null))
			{
				throw new ArgumentNullException("right");
			}

			this.left = left;
			this.operation = operation;
			this.right = right;
		}

		#region Public Methods and Operators
		
		public override double GetLength(AttributeKind unit, IAttributeEvaluator evaluator, object parameter) {
			switch (operation) {
				case CollectionAction.Replace:
					// A missing left operand turns Replace into negation, e.g. a right value of 5
					// gives -5.
					if (ReferenceEquals(left, null))
						return -right.GetLength(unit, evaluator, parameter);
					return left.GetLength(unit, evaluator, parameter) - right.GetLength(unit, evaluator, parameter);
				case CollectionAction.Add:
					if (ReferenceEquals(left, null)) {
						return right.GetLength(unit, evaluator, parameter);
					}
					return left.GetLength(unit, evaluator, parameter) + right.GetLength(unit, evaluator, parameter);
				case CollectionAction.Clear:
					// Both operands are first converted to the requested unit and then the
					// remainder is taken, e.g. 7 mod 3 gives 1.
					return left.GetLength(unit, evaluator, parameter) % right.GetLength(unit, evaluator, parameter);
				case CollectionAction.Remove: {
						AttributeKind leftUnit, rightUnit, resultUnit;
						// Operands are multiplied in their own units. The first Convert call
						// yields a factor for that unit pair and reports the combined unit, and
						// the second converts from that unit to the requested one.
						return left.GetLengthWithUnit(out leftUnit, evaluator, parameter) * right.GetLengthWithUnit(out rightUnit, evaluator, parameter) *
							   UnitMath.Convert(leftUnit, rightUnit, (FillRule)operation, out resultUnit, evaluator, parameter) *
							   UnitMath.Convert(resultUnit, unit, evaluator, parameter);
					}
				case CollectionAction.Move: {
						AttributeKind leftUnit, rightUnit, resultUnit;
						return left.GetLengthWithUnit(out leftUnit, evaluator, parameter) / right.GetLengthWithUnit(out rightUnit, evaluator, parameter) *
							   UnitMath.Convert(leftUnit, rightUnit, (FillRule)operation, out resultUnit, evaluator, parameter) *
							   UnitMath.Convert(resultUnit, unit, evaluator, parameter);
					}
			}
			// Any operation value outside the five handled cases yields NaN.
			return double.NaN;
		}
		
		public override double GetLengthWithUnit(out AttributeKind unit, IAttributeEvaluator evaluator, object parameter) {
			switch (operation) {
				case CollectionAction.Replace:
					if (ReferenceEquals(left, null))
						return -this.right.GetLengthWithUnit(out unit, evaluator, parameter);
					// For addition, subtraction and remainder the left operand decides the
					// reported unit and the right is converted into it, e.g. a left value in unit
					// A leads to right.GetLength(A, ...).
					return left.GetLengthWithUnit(out unit, evaluator, parameter) - right.GetLength(unit, evaluator, parameter);
				case CollectionAction.Add:
					if (ReferenceEquals(left, null))
						return this.right.GetLengthWithUnit(out unit, evaluator, parameter);
					return left.GetLengthWithUnit(out unit, evaluator, parameter) + right.GetLength(unit, evaluator, parameter);
				case CollectionAction.Clear:
					return left.GetLengthWithUnit(out unit, evaluator, parameter) % right.GetLength(unit, evaluator, parameter);
				case CollectionAction.Remove: {
					AttributeKind leftUnit, rightUnit;
					
					return left.GetLengthWithUnit(out leftUnit, evaluator, parameter) * right.GetLengthWithUnit(out rightUnit, evaluator, parameter) *
						   UnitMath.Convert(leftUnit, rightUnit, (FillRule)operation, out unit, evaluator, parameter);
				}
				case CollectionAction.Move: {
					AttributeKind leftUnit, rightUnit;
					
					return left.GetLengthWithUnit(out leftUnit, evaluator, parameter) / right.GetLengthWithUnit(out rightUnit, evaluator, parameter) *
						   UnitMath.Convert(leftUnit, rightUnit, (FillRule)operation, out unit, evaluator, parameter);
				}
			}
			unit = AttributeKind.None;
			return double.NaN;
		}
		
		/// <summary>
		/// Returns the first operand value that exists in exactly the requested unit, trying left
		/// before right, and negates a right value for Replace. For example, with no left operand,
		/// Replace and a right NumberAttribute 5 in unit u, asking for u gives -5; when neither
		/// operand matches the result is NaN.
		/// </summary>
		public override double GetUnitLength(AttributeKind unit) {
			double value;
			
			if (left != null && !double.IsNaN(value = left.GetUnitLength(unit)))
				return value;
			if (right != null && !double.IsNaN(value = right.GetUnitLength(unit)))
			{
				switch(operation)
				{
					case CollectionAction.Replace:
						return -value;
					default:
						return value;
				}
			}
			
			return double.NaN;
		}
		
		/// <summary>
		/// Writes the expression in parentheses with spaces around the operator, e.g. operands a
		/// and b with Add print as "(a + b)", and Replace with no left operand prints "(-b)".
		/// </summary>
		public override void ToString(TextBuilder builder) {
			builder.Append('(');
			if (!ReferenceEquals(left, null)) {
				left.ToString(builder);
				builder.Append(' ');
			}
			switch (operation) {
				case CollectionAction.Replace:
					builder.Append('-');
					break;
				case CollectionAction.Add:
					builder.Append('+');
					break;
				case CollectionAction.Clear:
					builder.Append("mod");
					break;
				case CollectionAction.Move:
					builder.Append('/');
					break;
				case CollectionAction.Remove:
					builder.Append('*');
					break;
			}
			if (!ReferenceEquals(left, null))
				builder.Append(' ');
			right.ToString(builder);
			builder.Append(')');
		}

		#region Equals
		
		public bool Equals(BinaryOperation other) {
			if (ReferenceEquals(other, null)) {
				return false;
			}
			if (ReferenceEquals(other, this)) {
				return true;
			}
			// Left may be null, so it is compared through Utils.Equals; right cannot be null
			// because the constructor rejects it.
			return Utils.Equals<IAttribute>(left, other.left) 
					&& operation.Equals(other.operation) 
					&& right.Equals(other.right);
		}
		
		public override bool Equals(LengthAttribute other) {
			return this.Equals(other as BinaryOperation);
		}
		
		public override bool Equals(object obj) {
			return this.Equals(obj as BinaryOperation);
		}
		
		public override int GetHashCode() {
			return Utils.GetHashCode(left) 
				^  operation.GetHashCode() 
				^  right.GetHashCode();
		}
		
		public override string ToString() {
			TextBuilder sb = new TextBuilder();
			ToString(sb);
			return sb.ToString();
		}

		#endregion

		#endregion
	}
}
