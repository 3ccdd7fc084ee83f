/*
 * Maps the attributeType tokens CSS, XML and auto to 0, 1 and 2, matching case-sensitively, with
 * auto as the default. An unknown token adds a warning through context.AddWarning and keeps the
 * prior value. ToString writes the matching token after a label.
 */
using Dalronia.Xml;


namespace Dalronia.SVG {
internal class AttributeTypeAttribute: XmlEnumAttribute {

		public const int Css = 0;
		public const int Xml = 1;
		public const int Auto = 2;

			public AttributeTypeAttribute(XmlLoader context)
				: base(context) {
					;
			}

			public AttributeTypeAttribute(XmlLoader context, string value)
				: base(context, value) {
					;
			}

        protected override void Parse (string value) {
				switch (value) {
				case "CSS":
					enumValue = 0;
					return;

				case "XML":
					enumValue = 1;
					return;

				case "auto":
					enumValue = 2;
					return;
				}

				// Reached only when no case returned. The stored value stays as it was, normally
				// the auto default.
				context.AddWarning ("Unknown attributeType value", value);
			}

        protected override void InitDefaults() {
				enumValue = 2;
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
