/*
 * Evaluates two length expressions on demand and returns the smaller one, printing as min(first,
 * second).
 */
using System;

namespace Dalronia.Xml.Attributes.Functions {
	
	
	
	internal class Min : LengthAttribute {
		
		private readonly LengthAttribute first;
		
		private readonly LengthAttribute second;
		
		public Min(LengthAttribute first, LengthAttribute second) {
			this.first = first;
			this.second = second;
		}
		
		public override double GetLength(AttributeKind unit, IAttributeEvaluator evaluator, object parameter) {
			return Math.Min(this.first.GetLength(unit, evaluator, parameter), this.second.GetLength(unit, evaluator, parameter));
		}
		
		public override double GetLengthWithUnit(out AttributeKind unit, IAttributeEvaluator evaluator, object parameter) {
			// The unit comes from the first operand and the second is converted into it before
			// comparing, e.g. first = 4 in unit A and second worth 1 in A returns 1 with unit A.
			return Math.Min(this.first.GetLengthWithUnit(out unit, evaluator, parameter), this.second.GetLength(unit, evaluator, parameter));
		}
		
		public override void ToString(TextBuilder builder) {
			builder.Append("min({0}, {1})", first, second);
		}

		#region Equals
		
		public bool Equals(Min min) {
			if (ReferenceEquals(min, null)) {
				return false;
			}
			if (ReferenceEquals(min, this)) {
				return true;
			}
			return first.Equals(min.first) && second.Equals(min.second);
		}
		
		public override bool Equals(LengthAttribute other) {
			return this.Equals(other as Min);
		}
		
		public override bool Equals(object obj) {
			return this.Equals(obj as Min);
		}
		
		public override int GetHashCode() {
			// XOR of both operand hashes, so swapped operands hash alike even though Equals
			// compares them position by position and treats them as different.
			return this.first.GetHashCode() ^ this.second.GetHashCode();
		}
		
		public override string ToString() {
			TextBuilder sb = new TextBuilder();
			ToString(sb);
			return sb.ToString();
		}

		#endregion
	}
}
