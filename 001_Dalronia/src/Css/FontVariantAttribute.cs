/*
 * Parses font-variant into code 0 (normal) or 1 (small-caps), defaulting to normal, and renders
 * the code as an indented label line.
 */
using Dalronia.Xml;
using ParseContext = Dalronia.Xml.XmlLoader;

namespace Dalronia.Css {
	internal class FontVariantAttribute : XmlEnumAttribute {
	    public const int Normal = 0;
	    public const int SmallCaps = 1;
        internal bool isDefault;

		public FontVariantAttribute(ParseContext context)
			: base (context) {
		}

		public FontVariantAttribute(ParseContext context, string value)
			: base (context, value) {
		}

		public FontVariantAttribute(ParseContext context, string value, string name)
			: base (context, value, name) {
		}

		protected override void Parse( string value ) {
			if ((value == null) || (value.Length == 0)) {
				InitDefaults();
				return;
			}
			switch (value) {
				// An explicit normal clears isDefault even though the code equals the default, so
				// IsDefault is true only after empty or null input.
				case "normal":
					isDefault = false;
					enumValue = Normal;
					break;
				case "small-caps":
					isDefault = false;
					enumValue = SmallCaps;
					break;
				default:
					//take normal, we don't support other values yet.
					enumValue = Normal;
					context.AddWarning("Unknown font-variant value", value);
					break;
			}
		}

		public bool IsDefault {
			get {
				return isDefault;
			}
		}

		protected override void InitDefaults() {
			isDefault = true;
			enumValue = Normal;
		}

		/// <summary>
		/// A code other than 0 or 1 produces only the label, with no value.
		/// </summary>
		public override string ToString() {
			string str = "";
			str += "\n    fontVariant : ";
			switch (Value) {
				case Normal:
					str += "normal";
					break;
				case SmallCaps:
					str += "small-caps";
					break;
			}
			return str;
		}
	}
}
