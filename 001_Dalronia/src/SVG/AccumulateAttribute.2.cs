/*
 * Maps the accumulate tokens none and sum to 0 and 1, matching case-sensitively. An unknown token
 * is reported through n274A.n1C1C and leaves the stored value unchanged. The default is 0, and
 * ToString writes the token back.
 */
using Dalronia.Xml;


namespace Dalronia.SVG {
internal class AccumulateAttribute: XmlEnumAttribute {

		public const int None = 0;
		public const int Sum = 1;

			public AccumulateAttribute(ParseContext context)
				: base (context) {
					;
			}

			public AccumulateAttribute(ParseContext context, string value)
				: base(context, value) {
					;
			}

        protected override void Parse (string value) {
				switch (value) {
				case "none":
					n28BF = 0;
					return;

				case "sum":
					n28BF = 1;
					return;
				}

				// Reached only when no case matched. Nothing is stored, so the earlier or default
				// value remains.
				n274A.n1C1C ("Unknown accumulate value", value);
			}

        protected override void SetDefault() {
				n28BF = 0;
			}

		public override string ToString () {
			string result = "";

			result += "\n      accumulate: ";
			switch (Value) {
				case 0: result += "none"; break;
				case 1: result += "sum"; break;
			}
			
			return result;
		}
	}
}
