/*
 * Stores a number with its unit and acts as a leaf length. GetLength converts the number to the
 * requested unit through UnitMath, GetUnitLength returns it only in its own unit, and printing
 * appends the unit's text to the number.
 */
using System;

namespace Dalronia.Xml.Attributes {
	
	
	
	public class NumberAttribute : LengthAttribute, System.IEquatable<NumberAttribute> {
		
		private readonly double number;
		
		private readonly AttributeKind unit;
		
		public NumberAttribute(double number, AttributeKind unit) {
			this.number = number;
			this.unit = unit;
		}
		
		public NumberAttribute(double number) {
			this.number = number;
			this.unit = AttributeKind.None;
		}

		#region Public Properties
		
		public double Number {
			get {
				return number;
			}
		}

		/// <summary>
		/// Number under the name the SVG renderer reads it by.
		/// </summary>
		public double Value {
			get {
				return number;
			}
		}
		
		public AttributeKind Unit {
			get {
				return unit;
			}
		}
		
		public double BaseValue {
			get {
				// The number expressed in Scale by a UnitMath factor, without needing an
				// evaluator.
				return number * UnitMath.GetFactor(unit, AttributeKind.Scale);
			}
		}

		#endregion

		#region Public Methods and Operators
		
		public override double GetLength(AttributeKind target, IAttributeEvaluator evaluator, object parameter) {
			// Example: a number 2 in unit u requested in target t returns 2 times the
			// UnitMath.Convert factor from u to t.
			return number * UnitMath.Convert(unit, target, evaluator, parameter);
		}
		
		public override double GetLengthWithUnit(out AttributeKind target, IAttributeEvaluator evaluator, object parameter) {
			// Percentages are reported in Scale. Every other unit is returned unconverted with
			// its own unit.
			if (unit == AttributeKind.Percent) {
				target = AttributeKind.Scale;
				return number * UnitMath.Convert(unit, target, evaluator, parameter);
			}
			target = unit;
			return number;
		}
		
		public override double GetUnitLength(AttributeKind requested) {
			// Exact unit match only, with no conversion: 5 stored as Percent and requested as
			// Percent returns 5, and any other unit returns NaN, which
			// BinaryOperation.GetUnitLength treats as no match.
			if (unit == requested) {
				return this.number;
			}
			return double.NaN;
		}
		
		public override void ToString(TextBuilder builder) {
			builder.Append(number);
			builder.Append(UnitMath.ToString(unit));
		}

		#region Equals
		
		public bool Equals(NumberAttribute other) {
			if (ReferenceEquals(other, null)) {
				return false;
			}
			return number.Equals(other.number) && unit.Equals(other.unit);
		}
		
		public override bool Equals(LengthAttribute other) {
			return this.Equals(other as NumberAttribute);
		}
		
		public override bool Equals(object obj) {
			return this.Equals(obj as NumberAttribute);
		}
		
		public override int GetHashCode() {
			// Equal number and unit give equal hashes through the XOR of the two.
			return number.GetHashCode() ^ unit.GetHashCode();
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
