/*
 * Evaluates two length expressions on demand and returns the larger one, printing as max(first,
 * second).
 */
using System;

namespace Dalronia.Xml.Attributes.Functions {
	
	
	
	internal class Max : LengthAttribute {
		
		private readonly LengthAttribute first;
		
		private readonly LengthAttribute second;
		
		public Max(LengthAttribute first, LengthAttribute second) {
			this.first = first;
			this.second = second;
		}
		
		public override double GetLength(AttributeKind unit, IAttributeEvaluator evaluator, object parameter) {
			return Math.Max(this.first.GetLength(unit, evaluator, parameter), this.second.GetLength(unit, evaluator, parameter));
		}
		
		public override double GetLengthWithUnit(out AttributeKind unit, IAttributeEvaluator evaluator, object parameter) {
			// The first operand fixes the reported unit and the second is converted into it before
			// comparing, e.g. first = 2 in unit A and second worth 5 in A returns 5 with unit A.
			return Math.Max(this.first.GetLengthWithUnit(out unit, evaluator, parameter), this.second.GetLength(unit, evaluator, parameter));
		}
		
		public override void ToString(TextBuilder builder) {
			builder.Append("max({0}, {1})", first, second);
		}

		#region Equals
		
		public bool Equals(Max Max) {
			if (ReferenceEquals(Max, null)) {
				return false;
			}
			if (ReferenceEquals(Max, this)) {
				return true;
			}
			return first.Equals(Max.first) && second.Equals(Max.second);
		}
		
		public override bool Equals(LengthAttribute other) {
			return this.Equals(other as Max);
		}
		
		public override bool Equals(object obj) {
			return this.Equals(obj as Max);
		}
		
		/// <summary>
		/// XOR of both operand hashes, so swapped operands hash alike even though Equals, which
		/// compares first with first, treats them as different.
		/// </summary>
		public override int GetHashCode() {
			return first.GetHashCode()
				 ^ second.GetHashCode();
		}
		
		public override string ToString() {
			TextBuilder sb = new TextBuilder();
			ToString(sb);
			return sb.ToString();
		}

		#endregion
	}
}
