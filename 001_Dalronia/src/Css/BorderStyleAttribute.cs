/*
 * Maps CSS border-style keywords to integer codes and back, and reports unrecognised keywords
 * through the parse context's warning list. Parse sets enumValue from the keyword, and empty or
 * null input resets to the defaults. ToString turns the stored code back into its keyword.
 */
namespace Dalronia.Css {
	using System;
	using Dalronia.Xml;
	using ParseContext = Dalronia.Xml.XmlLoader;

	internal class BorderStyleAttribute : XmlEnumAttribute {
		/// <summary>
		/// Codes 0 through 4 are numerically equal to the Effect constants below, so None, Inset,
		/// Groove, Outset and Ridge give the same number either way.
		/// </summary>
		public const int None = 0;
		public const int Hidden = 9;
		public const int Dotted = 5;
		public const int Dashed = 6;
		public const int Solid = 7;
		public const int Double = 8;
		public const int Groove = 2;
		public const int Ridge = 4;
		public const int Inset = 1;
		public const int Outset = 3;
		public const int EffectNone = 0;
		public const int EffectInset = 1;
		public const int EffectGroove = 2;
		public const int EffectOutset = 3;
		public const int EffectRidge = 4;

		private bool isDefault;
		private bool isFlagged;
		private int width;

		public BorderStyleAttribute(ParseContext context)
			: base(context) {
		}

		public BorderStyleAttribute(ParseContext context, string value)
			: base(context, value) {
		}

		public BorderStyleAttribute(ParseContext context, string value, bool option)
			: base(context, value, option) {
		}

		// width
		public BorderStyleAttribute(ParseContext context, string value, int width)
			: base(context) {
			// The width is stored before Parse runs, and an empty or null value then goes through
			// InitDefaults, which sets it back to 0. So ("solid", 3) keeps width 3, while ("", 3)
			// ends with width 0.
			this.width = width;
			Parse(value);
		}

		protected override void Parse(string value) {
			if ((value == null) || (value.Length == 0)) {
				InitDefaults();
				return;
			}
			switch (value) {
				case "none":
					enumValue = None;
					break;
				case "hidden":
					enumValue = Hidden;
					break;
				case "dotted":
					enumValue = Dotted;
					break;
				case "dashed":
					enumValue = Dashed;
					break;
				case "solid":
					enumValue = Solid;
					break;
				case "double":
					enumValue = Double;
					break;
				case "groove":
					enumValue = Groove;
					break;
				case "ridge":
					enumValue = Ridge;
					break;
				case "inset":
					enumValue = Inset;
					break;
				case "outset":
					enumValue = Outset;
					break;
				// An unknown keyword only adds a warning, and enumValue keeps whatever it held
				// before.
				default:
					context.AddWarning("Unknown border-style value.", value);
					break;
			}
		}

		/// <summary>
		/// Used for empty input, this resets the code, the width and both flags together, so
		/// IsDefault reads true only after this reset.
		/// </summary>
		protected override void InitDefaults() {
			enumValue = None;
			width = 0;
			isDefault = true;
			isFlagged = false;
		}

		public bool IsDefault {
			get {
				return isDefault;
			}
		}

		public bool IsFlagged {
			get {
				return isFlagged;
			}
		}

		public int GetWidth() {
			return width;
		}

		/// <summary>
		/// Does the reverse of Parse, and a code that matches none of the constants yields an empty
		/// string.
		/// </summary>
		public override string ToString() {
			string str = "";
			switch (Value) {
				case Groove:
					str = "groove";
					break;
				case None:
					str = "none";
					break;
				case Ridge:
					str = "ridge";
					break;
				case Inset:
					str = "inset";
					break;
				case Outset:
					str = "outset";
					break;
				case Dotted:
					str = "dotted";
					break;
				case Dashed:
					str = "dashed";
					break;
				case Solid:
					str = "solid";
					break;
				case Double:
					str = "double";
					break;
				case Hidden:
					str = "hidden";
					break;
			}
			return str;
		}
	}
}
