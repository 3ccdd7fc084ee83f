namespace Dalronia.Css {
	using Dalronia.Xml;

	/// <summary>
	/// Stretch codes run 1 (ultra-condensed) to 9 (ultra-expanded) with 5 as normal.
	/// </summary>
	internal class FontStretchAttribute : XmlEnumAttribute {
		private const int NormalStretch = 5;
		private const int UltraCondensed = 1;
		private const int UltraExpanded = 9;

		internal bool isDefault;

		public FontStretchAttribute(ParseContext context)
			: base(context) {
		}

		public FontStretchAttribute(ParseContext context, string value)
			: base(context, value) {
		}

		public FontStretchAttribute(ParseContext context, string value, string name)
			: base(context, value, name) {
		}

		protected override void Parse(string value) {
			if ((value == null) || (value.Length == 0)) {
				n28BA();
				return;
			}
			switch (value) {
				case "wider":
					// Relative values step one code from the font-stretch in the style map
					// returned by n28F4, clamped to 1..9; e.g. condensed 3 with "wider" gives 4.
					ResourceMap styles = n274A.n28F4();
					string stretch = styles.Get("font-stretch");
					if (stretch != null) {
						int current = ParseStretch(stretch);
						if (current >= UltraExpanded) {
							n28BF = current;
						} else {
							n28BF = current + 1;
						}
						break;
					}
					// With no font-stretch in that map, a relative value falls back to normal.
					n28BF = NormalStretch;
					break;
				case "narrower":
					ResourceMap parentStyles = n274A.n28F4();
					string parentStretch = parentStyles.Get("font-stretch");
					if (parentStretch != null) {
						int parentValue = ParseStretch(parentStretch);
						if (parentValue <= UltraCondensed) {
							n28BF = parentValue;
						} else {
							n28BF = parentValue - 1;
						}
						break;
					}
					n28BF = NormalStretch;
					break;
				default:
					n28BF = ParseStretch(value);
					break;
			}
			// Set even after an unknown keyword, which parses as normal.
			isDefault = false;
		}

		public bool IsDefault {
			get {
				return isDefault;
			}
		}

		protected override void n28BA() {
			isDefault = true;
			n28BF = NormalStretch;
		}
		
		protected int ParseStretch(string value) {
			switch (value) {
				case "normal":
					return NormalStretch;
				case "ultra-condensed":
					return 1;
				case "extra-condensed":
					return 2;
				case "condensed":
					return 3;
				case "semi-condensed":
					return 4;
				case "semi-expanded":
					return 6;
				case "expanded":
					return 7;
				case "extra-expanded":
					return 8;
				case "ultra-expanded":
					return 9;
				default:
					n274A.n1C1C("Unknown font-stretch value.", value);
					return NormalStretch;
			}
		}
	}
}
