using System;

namespace Dalronia.Xml.Attributes {

	/// <summary>
	/// A url(...) value: the address as written, the base address of the document it was read
	/// from (to resolve it against) and where in the source it stands ("#line#position").
	/// Its type code is -7.
	/// </summary>
	public class CssUrlAttribute : IAttribute, System.IEquatable<IAttribute>, System.IEquatable<CssUrlAttribute> {

		private readonly string value;

		private readonly string baseUri;

		private readonly string origin;

		public CssUrlAttribute(string value, string baseUri, string origin) {
			this.value = value;
			this.baseUri = baseUri;
			this.origin = origin;
		}

		public string Value {
			get {
				return this.value;
			}
		}

		public string BaseUri {
			get {
				return this.baseUri;
			}
		}

		public string Origin {
			get {
				return this.origin;
			}
		}

		public int Type {
			get {
				return -7;
			}
		}

		public void ToString(TextBuilder builder) {
			builder.Append("url(");
			builder.Append(value);
			builder.Append(")");
		}

		public bool Equals(IAttribute other) {
			return this.Equals(other as CssUrlAttribute);
		}

		public bool Equals(CssUrlAttribute other) {
			if (ReferenceEquals(other, null)) {
				return false;
			}
			return value == other.value && baseUri == other.baseUri;
		}

		public override bool Equals(object obj) {
			return this.Equals(obj as CssUrlAttribute);
		}

		public override int GetHashCode() {
			return value == null ? 0 : value.GetHashCode();
		}

		public override string ToString() {
			return value;
		}
	}
}
