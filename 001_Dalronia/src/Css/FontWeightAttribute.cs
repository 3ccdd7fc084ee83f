/*
 * Maps CSS font-weight keywords and the nine hundreds from 100 to 900 to a numeric weight held in
 * IntValue, with 400 as the default. Recognised values clear isDefault, and empty input restores
 * 400 and sets it. Anything else adds a warning and falls back to 400.
 */
using Dalronia.Xml;
using ParseContext = Dalronia.Xml.XmlLoader;

namespace Dalronia.Css {
	internal class FontWeightAttribute : IntegerAttribute {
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

		protected override void Parse(string value) {
			if ((value == null) || (value.Length == 0)) {
				InitDefaults();
				return;
			}
			switch (value) {
				case "normal":
					isDefault = false;
					IntValue = 400;
					break;
				case "bold":
					isDefault = false;
					IntValue = 700;
					break;
				// Here bolder and lighter are fixed at 900 and 100 rather than stepping from an
				// inherited weight.
				case "bolder":
					isDefault = false;
					IntValue = 900;
					break;
				case "lighter":
					isDefault = false;
					IntValue = 100;
					break;
				case "100":
					isDefault = false;
					IntValue = 100;
					break;
				case "200":
					isDefault = false;
					IntValue = 200;
					break;
				case "300":
					isDefault = false;
					IntValue = 300;
					break;
				case "400":
					isDefault = false;
					IntValue = 400;
					break;
				case "500":
					isDefault = false;
					IntValue = 500;
					break;
				case "600":
					isDefault = false;
					IntValue = 600;
					break;
				case "700":
					isDefault = false;
					IntValue = 700;
					break;
				case "800":
					isDefault = false;
					IntValue = 800;
					break;
				case "900":
					isDefault = false;
					IntValue = 900;
					break;
				// Matching is exact and case-sensitive, so input such as "450" or "Bold" is not
				// matched. It gives 400 with a warning, and isDefault keeps its previous value.
				default:
					IntValue = 400;
					context.AddWarning("Unknown font-weight value", value);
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
			IntValue = 400;
		}

		/// <summary>
		/// Every weight Parse can produce has a case here, so the output looks like "\n
		/// fontWeight : 700". Any other Value gives the label alone.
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
