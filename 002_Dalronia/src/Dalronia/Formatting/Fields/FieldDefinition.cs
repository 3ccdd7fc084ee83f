/*
 * Holds a field's format string, name and required flag as plain settable properties, with no
 * checks or behaviour beyond storing and returning them.
 */
using System.Windows.Forms;

namespace Dalronia.Formatting.Fields {
	internal class FieldDefinition {
		private string format;
		private bool isRequired;
		private string name;
		/// <summary>
		/// Leaves Name and Format null and IsRequired false until a caller sets them.
		/// </summary>
		public FieldDefinition() {
		}
		/// <param name="name">name</param>
		public FieldDefinition(string name) {
			Name = name;
		}
		public string Format {
			set {
				format = value;
			}
			get {
				return format;
			}
		}
		public bool IsRequired {
			set {
				isRequired = value;
			}
			get {
				return isRequired;
			}
		}
		public string Name {
			set {
				name = value;
			}
			get {
				return name;
			}
		}
	}
}
