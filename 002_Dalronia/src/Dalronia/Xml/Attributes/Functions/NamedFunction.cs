/*
 * Applies a caller-supplied single-argument function to a length expression and prints it as
 * name(operand). The operand is always evaluated without a unit and with the stored state as its
 * parameter, in place of the parameter passed in. Only the function's result is converted to the
 * requested unit.
 */
namespace Dalronia.Xml.Attributes.Functions {
	
	
	
	internal class NamedFunction : LengthAttribute {
		
		private readonly LengthAttribute operand;
		
		private readonly NamedFunction.UnaryOperation operation;
		
		private readonly string name;
		
		private readonly object state;
		
		public NamedFunction(LengthAttribute operand, NamedFunction.UnaryOperation operation, string name, object state) {
			this.operand = operand;
			this.operation = operation;
			this.name = name;
			this.state = state;
		}
		
		public override double GetLength(AttributeKind unit, IAttributeEvaluator evaluator, object parameter) {
			return this.operation(this.operand.GetLength(AttributeKind.None, evaluator, state)) * UnitMath.Convert(AttributeKind.None, unit, evaluator, parameter);
		}
		
		public override double GetLengthWithUnit(out AttributeKind unit, IAttributeEvaluator evaluator, object parameter) {
			unit = AttributeKind.None;
			return this.operation(this.operand.GetLength(unit, evaluator, state));
		}
		
		public override void ToString(TextBuilder builder) {
			builder.Append(name);
			builder.Append("(");
			operand.ToString(builder);
			builder.Append(")");
		}

		#region Equals
		
		public bool Equals(NamedFunction other) {
			if (ReferenceEquals(other, null)) {
				return false;
			}
			if (ReferenceEquals(other, this)) {
				return true;
			}
			// Equality and hashing use only the name and the operand; the delegate and the state
			// are not compared, so two instances with the same name and operand are equal even
			// when their functions differ.
			return name.Equals(other.name) && operand.Equals(other.operand);
		}
		
		public override bool Equals(object obj) {
			return this.Equals(obj as NamedFunction);
		}
		
		public override bool Equals(LengthAttribute other) {
			return this.Equals(other as NamedFunction);
		}
		
		public override int GetHashCode() {
			return name.GetHashCode() ^ operand.GetHashCode();
		}
		
		public override string ToString() {
			// Returns only the name; the builder overload writes the full name(operand) form.
			return name;
		}

		#endregion
		
		public delegate double UnaryOperation(double value);
	}
}
