using Dalronia.Xml;


namespace Dalronia.SVG {
internal class AttributeTypeAttribute: XmlEnumAttribute {

		public const int Css = 0;
		public const int Xml = 1;
		public const int Auto = 2;

			public AttributeTypeAttribute(ParseContext context)
				: base(context) {
					;
			}

			public AttributeTypeAttribute(ParseContext context, string value)
				: base(context, value) {
					;
			}

        protected override void Parse (string value) {
				switch (value) {
				case "CSS":
					n28BF = 0;
					return;

				case "XML":
					n28BF = 1;
					return;

				case "auto":
					n28BF = 2;
					return;
				}

				n274A.n1C1C ("Unknown attributeType value", value);
			}

        protected override void SetDefault() {
				n28BF = 2;
			}

		public override string ToString () {
			string result = "";

			result += "\n       attributeType: ";
			switch (Value) {
				case 0: result += "CSS"; break;
				case 1: result += "XML"; break;
				case 2: result += "auto"; break;
			}
			
			return result;
		}
	}
}
