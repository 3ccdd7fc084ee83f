/*
 * Wraps a parsed color value together with the text it came from, printing that text and reporting
 * type code -4.
 */
namespace Dalronia.Xml.Attributes {
	
	
	
	internal class ColorAttribute : IAttribute, System.IEquatable<IAttribute> {
		
		private readonly Dalronia.Drawing.Colors.ColorValue value;
		
		private readonly string text;
		
		public ColorAttribute(Dalronia.Drawing.Colors.ColorValue value, string text) {
			this.value = value;
			this.text = text;
		}

		#region Public Properties

		
		public Dalronia.Drawing.Colors.ColorValue Color {
			get {
				return this.value;
			}
		}
		
		public int Type {
			get {
				return -4;
			}
		}

		#endregion

		#region Public Methods and Operators
		
		public void ToString(TextBuilder builder) {
			builder.Append(text);
		}
		
		public bool Equals(ColorAttribute color) {
			if (ReferenceEquals(color, null)) {
				return false;
			}
			// Both the color and the source text must match, so the same color written two
			// different ways compares unequal.
			return value.Equals(color.value) && text.Equals(color.text);
		}
		
		public bool Equals(IAttribute other) {
			return this.Equals(other as ColorAttribute);
		}
		
		public override bool Equals(object obj) {
			return this.Equals(obj as ColorAttribute);
		}
		
		public override int GetHashCode() {
			// Hashes only the color, so equal attributes always hash equally.
			return value.GetHashCode();
		}
		
		public override string ToString() {
			return text;
		}

		#endregion
	}
}
