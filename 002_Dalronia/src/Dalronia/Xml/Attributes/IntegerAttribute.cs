/*
 * Wraps a single int as an attribute with type code -3, comparing and hashing by the value alone
 * and printing it through the builder.
 */
using System;

namespace Dalronia.Xml.Attributes {
	
	
	
	internal class IntegerAttribute : IAttribute, System.IEquatable<IAttribute>, System.IEquatable<IntegerAttribute> {
		
		private readonly int value;
		
		public IntegerAttribute(int value) {
			this.value = value;
		}
		
		public int Value {
			get {
				return this.value;
			}
		}
		
		public int Type {
			get {
				return -3;
			}
		}
		
		public void ToString(TextBuilder builder) {
			builder.Append(value);
		}

		#region Equals

		
		public bool Equals(IAttribute other) {
			return this.Equals(other as IntegerAttribute);
		}
		
		public bool Equals(IntegerAttribute other) {
			if (ReferenceEquals(other, null)) {
				return false;
			}
			return value.Equals(other.value);
		}
		
		public override bool Equals(object obj) {
			return this.Equals(obj as IntegerAttribute);
		}
		
		public override int GetHashCode() {
			// The value itself is the hash, so equal values always hash equally.
			return value;
		}
		
		public override string ToString() {
			return value.ToString();
		}

		#endregion
	}
}
