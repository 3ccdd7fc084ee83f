/*
 * Pairs a caller-chosen integer type with its text; it prints the text and compares equal only
 * when both text and type match.
 */
using System;

namespace Dalronia.Xml.Attributes {
	
	
	
	public class AttributeValue : IAttribute, System.IEquatable<IAttribute>, System.IEquatable<AttributeValue> {
		
		private readonly int type;
		
		private readonly string text;
		
		public AttributeValue(int type, string text) {
			this.type = type;
			this.text = text;
		}
		
		public int Type {
			get {
				return type;
			}
		}

		#region Public Methods and Operators
		
		public void ToString(TextBuilder builder) {
			builder.Append(text);
		}
		
		public bool Equals(IAttribute other) {
			return this.Equals(other as AttributeValue);
		}
		
		public bool Equals(AttributeValue other) {
			if (ReferenceEquals(other, null)) {
				return false;
			}
			if (text.Equals(other.text)) {
				return type.Equals(other.type);
			}
			return false;
		}
		
		public override bool Equals(object obj) {
			return this.Equals(obj as AttributeValue);
		}
		
		public override int GetHashCode() {
			// Hashing by type alone keeps equal values on equal hashes, while values that share a
			// type but differ in text collide.
			return type;
		}
		
		public override string ToString() {
			return text;
		}

		#endregion
	}
}
