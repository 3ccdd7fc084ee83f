/*
 * Takes the absolute value of another length expression, evaluated on demand with the same unit,
 * evaluator and parameter.
 */
using System;

namespace Dalronia.Xml.Attributes.Functions {
	
	
	
	internal class Abs : LengthAttribute {
		
		private readonly LengthAttribute operand;
		
		public Abs(LengthAttribute operand) {
			this.operand = operand;
		}
		
		public override double GetLength(AttributeKind unit, IAttributeEvaluator evaluator, object parameter) {
			return Math.Abs(this.operand.GetLength(unit, evaluator, parameter));
		}
		
		public override double GetLengthWithUnit(out AttributeKind unit, IAttributeEvaluator evaluator, object parameter) {
			// The operand chooses the unit and only the magnitude changes, e.g. -3 in unit u
			// returns 3 with unit u.
			return Math.Abs(this.operand.GetLengthWithUnit(out unit, evaluator, parameter));
		}
		
		public override void ToString(TextBuilder builder) {
			// Prints as abs(...) with the operand inserted through the builder's format overload.
			builder.Append("abs({0})", operand);
		}

		#region Equals
		
		public bool Equals(Abs Abs) {
			if (ReferenceEquals(Abs, null)) {
				return false;
			}
			if (ReferenceEquals(Abs, this)) {
				return true;
			}
			return operand.Equals(Abs.operand);
		}
		
		public override bool Equals(object obj) {
			return this.Equals(obj as Abs);
		}
		
		public override bool Equals(LengthAttribute other) {
			return this.Equals(other as Abs);
		}
		
		public override int GetHashCode() {
			return operand.GetHashCode();
		}
		
		public override string ToString() {
			TextBuilder sb = new TextBuilder();
			ToString(sb);
			return sb.ToString();
		}

		#endregion
	}
}
