/*
 * Wraps one string as an attribute with type code -2, printing it as it is and comparing by
 * ordinal string equality.
 */
using System;

namespace Dalronia.Xml.Attributes {
	
	
	
	public class StringAttribute : IAttribute, System.IEquatable<IAttribute>, System.IEquatable<StringAttribute> {
		
		private readonly string value;
		
		public StringAttribute(string value) {
			this.value = value;
		}
		
		public string Value {
			get {
				return this.value;
			}
		}
		
		public int Type {
			get {
				return -2;
			}
		}
		
		public void ToString(TextBuilder builder) {
			builder.Append(value);
		}
		
		public bool Equals(IAttribute other) {
			return this.Equals(other as StringAttribute);
		}
		
		public bool Equals(StringAttribute other) {
			if (ReferenceEquals(other, null)) {
				return false;
			}
			return value.Equals(other.value);
		}
		
		public override bool Equals(object obj) {
			return this.Equals(obj as StringAttribute);
		}
		
		public override int GetHashCode() {
			// Hashes the string itself, so equal values always hash equally.
			return value.GetHashCode();
		}
		
		public override string ToString() {
			return value;
		}
	}
}
