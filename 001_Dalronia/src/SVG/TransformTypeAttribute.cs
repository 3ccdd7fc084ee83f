/*
 * Maps the transform type tokens translate, scale, rotate, skewX and skewY to 0 through 4,
 * matching the constants above and matching case-sensitively. An unknown token is reported through
 * n274A.n1C1C and leaves the value unchanged. The default is 0, translate, and ToString writes the
 * matching token after a label.
 */
using Dalronia.Xml;


namespace Dalronia.SVG {
internal class TransformTypeAttribute: XmlEnumAttribute {

		public const int Translate = 0;
		public const int Scale = 1;
		public const int Rotate = 2;
		public const int SkewX = 3;
		public const int SkewY = 4;

			public TransformTypeAttribute(ParseContext context)
				: base (context) {
					;
			}

			public TransformTypeAttribute(ParseContext context, string value)
				: base(context, value) {
					;
			}

        protected override void Parse (string value) {
				switch (value) {
				case "translate":
					n28BF = 0;
					return;

				case "scale":
					n28BF = 1;
					return;

				case "rotate":
					n28BF = 2;
					return;

				case "skewX":
					n28BF = 3;
					return;

				case "skewY":
					n28BF = 4;
					return;
				}

				// Reached only when no case returned, so no value is stored.
				n274A.n1C1C ("Unknown 'type' value", value);
			}

        protected override void SetDefaults() {
				n28BF = 0;
			}

		public override string ToString () {
			string result = "";

			result += "\n       calcMode: ";
			switch (Value) {
				case 0: result += "translate"; break;
				case 1: result += "scale"; break;
				case 2: result += "rotate"; break;
				case 3: result += "skewX"; break;
				case 4: result += "skewY"; break;
			}
			
			return result;
		}
	}
}
