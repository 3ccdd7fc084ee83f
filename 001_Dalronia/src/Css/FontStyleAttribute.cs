namespace Dalronia.Css {
	using System;
	using Dalronia.Xml;
	using FontStyle = Dalronia.Drawing.FontDefaults.FontStyle;

	internal class FontStyleAttribute : XmlEnumAttribute {
		internal bool isDefault;

		public FontStyleAttribute(ParseContext context)
			: base(context) {
		}

		public FontStyleAttribute(ParseContext context, string value)
			: base(context, value) {
		}

		public FontStyleAttribute(ParseContext context, string value, string name)
			: base(context, value, name) {
		}

		public FontStyleAttribute(ParseContext context, string value, bool option)
			: base(context, value, option) {
		}

		/// <summary>
		/// Null or empty resets to normal with IsDefault true; unknown words give normal but keep
		/// the previous IsDefault.
		/// </summary>
		protected override void Parse(string value) {
			if ((value == null) || (value.Length == 0)) {
				n28BA();
				return;
			}
			switch (value) {
				case "normal":
					n28BF = (int)FontStyle.Normal;
					isDefault = false;
					break;
				case "italic":
					n28BF = (int)FontStyle.Italic;
					isDefault = false;
					break;
				case "oblique":
					n28BF = (int)FontStyle.Oblique;
					isDefault = false;
					break;
				case "backslant":
					n28BF = (int)FontStyle.Backslant;
					isDefault = false;
					break;
				default:
					n28BF = (int)FontStyle.Normal;
					n274A.n1C1C("Unknown font style value", value);
					break;
			}
		}

		public bool IsDefault {
			get {
				return isDefault;
			}
		}

		protected override void n28BA() {
			n28BF = (int)FontStyle.Normal;
			isDefault = true;
		}

		/// <summary>
		/// Prints the FontStyle member name in lower case, e.g. "italic".
		/// </summary>
		public override string ToString() {
			string str = "\n    fontStyle : ";
			return str + ((FontStyle)n28BF).ToString().ToLower();
		}
	}
}
