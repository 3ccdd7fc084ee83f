/*
 * Parses an angle made of a number and an optional deg, grad or rad suffix into Value plus a Unit
 * code. A bare number is taken as degrees, and the default is 0 degrees. ToString writes the
 * number followed by its unit suffix.
 */
using System;
using System.Globalization;

using Dalronia.Xml;


namespace Dalronia.SVG {
	internal class AngleAttribute: XmlAttribute {

		public const int Degrees = 0;
		public const int Gradians = 1;
		public const int Radians = 2;

			protected int unitKind;
			protected double NumericValue;

			public AngleAttribute(ParseContext context)
				: base (context) {
					;
			}

			public AngleAttribute(ParseContext context, string value)
				: base(context, value) {
					;
			}

        protected override void Parse (string value) {

				// Null or empty input is rejected before any character is inspected.
				if ((value == null) || (value.Length == 0)) {
					throw new AttributeParseException("Bad string for parsing");
				}

				NumberFormatInfo nfi = NumberFormatInfo.CurrentInfo;

				// Both '.' and ',' become the current culture's decimal separator before
				// conversion, so "1.5" and "1,5" both parse as 1.5 under any culture.
				value = value.Replace (".", nfi.NumberDecimalSeparator);
				value = value.Replace (",", nfi.NumberDecimalSeparator);
				value = value.Trim ();

				// A last character that is a digit '0' to '9' means there is no unit. For example,
				// "45" gives 45 degrees.
				if ((value[value.Length-1] > 0x2F) && (value[value.Length-1] < 0x3A)) {
					try {
						NumericValue = Convert.ToDouble(value);
					} catch (Exception ex) {
						throw new AttributeParseException("Value parse error. See nested exception for" +
							" details.", ex);
					}
	
					unitKind = Degrees;
					return;
				}

				// Every suffixed form needs at least four characters, as in "1deg" or "1rad".
				if (4 > value.Length) {
					throw new AttributeParseException("Invalid string size for parsing");
				}

				string sub = "";
				// grad is the only four-letter suffix. For example, "100grad" gives 100 gradians,
				// while "grad" alone is rejected as having no number.
				if (value.Substring(value.Length-4).Equals("grad")) {
					sub = value.Substring(0, (value.Length-4));
					if (sub.Length == 0) {
						throw new AttributeParseException("Invalid string size for parsing");
					}

					try {
						NumericValue = Convert.ToDouble(sub);
					} catch (Exception ex) {
						throw new AttributeParseException("Value parse error. See nested exception for" +
							" details.", ex);
					}

					unitKind = Gradians;
					return;
				}

				// Otherwise the last three characters are the unit. The number is converted before
				// the unit is checked, so "1.5rad" gives 1.5 radians, but a bad number fails
				// before an unknown unit would be reported.
				string unit = value.Substring(value.Length-3);
				sub = value.Substring(0, (value.Length-3));
				try {
					NumericValue = Convert.ToDouble(sub);
				} catch (Exception ex) {
					throw new AttributeParseException("Value parse error. See nested exception for" +
						" details.", ex);
				}

				switch (unit) {
				case "deg":
					unitKind = Degrees;
					break;
				case "rad":
					unitKind = Radians;
					break;

				default:
					throw new AttributeParseException("Invalid measurement units.");
				}
			}


        protected override void SetDefault() {
				NumericValue = 0.0;
				unitKind = Degrees;
			}

			public int Unit {
				get {
					return unitKind;
				}
			}

			public double Value {
				get {
					return NumericValue;
				}
			}

		public override string ToString () {
			string result = "";

			// The number is formatted with the current culture, so its decimal separator can
			// differ from the input.
			result += NumericValue;
			switch (unitKind) {
				case Degrees: result += "deg"; break;
				case Gradians: result += "grad"; break;
				case Radians: result += "rad"; break;
			}
			
			return result;
		}
	}
}
