/*
 * Maps a CSS font-style keyword to the integer of a FontStyle value. It writes the value back out
 * as an indented "fontStyle : name" line.
 */
namespace Dalronia.Css {
	using System;
	using Dalronia.Xml;
	using ParseContext = Dalronia.Xml.XmlLoader;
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

		protected override void Parse(string value) {
			if ((value == null) || (value.Length == 0)) {
				InitDefaults();
				return;
			}
			// Empty or null input resets to Normal and sets isDefault, while every recognised
			// keyword, normal included, clears it.
			switch (value) {
				case "normal":
					enumValue = (int)FontStyle.Normal;
					isDefault = false;
					break;
				case "italic":
					enumValue = (int)FontStyle.Italic;
					isDefault = false;
					break;
				case "oblique":
					enumValue = (int)FontStyle.Oblique;
					isDefault = false;
					break;
				case "backslant":
					enumValue = (int)FontStyle.Backslant;
					isDefault = false;
					break;
				// An unknown keyword falls back to Normal with a warning and leaves isDefault as
				// it was.
				default:
					enumValue = (int)FontStyle.Normal;
					context.AddWarning("Unknown font style value", value);
					break;
			}
		}

		public bool IsDefault {
			get {
				return isDefault;
			}
		}

		protected override void InitDefaults() {
			enumValue = (int)FontStyle.Normal;
			isDefault = true;
		}

		/// <summary>
		/// The enum name is lowercased, so Italic prints as "\n    fontStyle : italic".
		/// </summary>
		public override string ToString() {
			string str = "\n    fontStyle : ";
			return str + ((FontStyle)enumValue).ToString().ToLower();
		}
	}
}
