using Dalronia.Xml;

namespace Dalronia.Css {
	internal class FontWeightAttribute : n2A8AAttribute {
		internal bool isDefault;

		public FontWeightAttribute(ParseContext context)
			: base(context) {
		}

		public FontWeightAttribute(ParseContext context, string value)
			: base(context, value) {
		}

		public FontWeightAttribute(ParseContext context, string value, string name)
			: base(context, value, name) {
		}

		public FontWeightAttribute(ParseContext context, string value, bool option)
			: base(context, value, option) {
		}

		/// <summary>
		/// Maps keywords to numeric weights; bolder and lighter are fixed at 900 and 100, not
		/// relative to a parent.
		/// </summary>
		protected override void Parse(string value) {
			if ((value == null) || (value.Length == 0)) {
				ResetToDefault();
				return;
			}
			switch (value) {
				case "normal":
					isDefault = false;
					intValue = 400;
					break;
				case "bold":
					isDefault = false;
					intValue = 700;
					break;
				case "bolder":
					isDefault = false;
					intValue = 900;
					break;
				case "lighter":
					isDefault = false;
					intValue = 100;
					break;
				case "100":
					isDefault = false;
					intValue = 100;
					break;
				case "200":
					isDefault = false;
					intValue = 200;
					break;
				case "300":
					isDefault = false;
					intValue = 300;
					break;
				case "400":
					isDefault = false;
					intValue = 400;
					break;
				case "500":
					isDefault = false;
					intValue = 500;
					break;
				case "600":
					isDefault = false;
					intValue = 600;
					break;
				case "700":
					isDefault = false;
					intValue = 700;
					break;
				case "800":
					isDefault = false;
					intValue = 800;
					break;
				case "900":
					isDefault = false;
					intValue = 900;
					break;
				// An unknown value is reported, becomes 400, and leaves IsDefault as it was.
				default:
					intValue = 400;
					n274A.n1C1C("Unknown font-weight value", value);
					break;
			}
		}

		public bool IsDefault {
			get {
				return isDefault;
			}
		}

		protected override void ResetToDefault() {
			isDefault = true;
			intValue = 400;
		}

		/// <summary>
		/// 700 is listed only once, while 900 appears for both bolder and 900; all nine weights are
		/// printed.
		/// </summary>
		public override string ToString() {
			string str = "";
			str += "\n    fontWeight : ";
			switch (Value) {
				case 400:
					str += "400";
					break;
				case 700:
					str += "700";
					break;
				case 900:
					str += "900";
					break;
				case 100:
					str += "100";
					break;
				case 200:
					str += "200";
					break;
				case 300:
					str += "300";
					break;
				case 500:
					str += "500";
					break;
				case 600:
					str += "600";
					break;
				case 800:
					str += "800";
					break;
			}
			return str;
		}
	}
}
