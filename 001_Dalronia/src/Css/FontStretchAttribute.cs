/*
 * Converts a CSS font-stretch value to a code from 1 (ultra-condensed) to 9 (ultra-expanded), with
 * 5 as normal. Keywords go through ParseStretch. The values wider and narrower step from the
 * font-stretch found in the style map returned by the context's GetResult. Empty or null input
 * resets to normal and sets IsDefault.
 */
namespace Dalronia.Css {
	using Dalronia.Xml;
	using ParseContext = Dalronia.Xml.XmlLoader;
	using ResourceMap = Dalronia.Xml.ScopedAttributeStack;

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
				InitDefaults();
				return;
			}
			switch (value) {
				case "wider":
					// Relative values step one code from the font-stretch in the style map
					// returned by GetResult, clamped to 1..9; e.g. condensed 3 with "wider" gives 4.
					ResourceMap styles = context.GetResult();
					string stretch = styles.Get("font-stretch");
					if (stretch != null) {
						int current = ParseStretch(stretch);
						if (current >= UltraExpanded) {
							enumValue = current;
						} else {
							enumValue = current + 1;
						}
						break;
					}
					enumValue = NormalStretch;
					break;
				// Narrower mirrors wider: semi-expanded 6 gives 5, and ultra-condensed 1 stays 1.
				// With no font-stretch in the map, the result is normal 5.
				case "narrower":
					ResourceMap parentStyles = context.GetResult();
					string parentStretch = parentStyles.Get("font-stretch");
					if (parentStretch != null) {
						int parentValue = ParseStretch(parentStretch);
						if (parentValue <= UltraCondensed) {
							enumValue = parentValue;
						} else {
							enumValue = parentValue - 1;
						}
						break;
					}
					enumValue = NormalStretch;
					break;
				default:
					enumValue = ParseStretch(value);
					break;
			}
			// Any non-empty value clears IsDefault, including one that ParseStretch did not
			// recognise.
			isDefault = false;
		}

		public bool IsDefault {
			get {
				return isDefault;
			}
		}

		protected override void InitDefaults() {
			isDefault = true;
			enumValue = NormalStretch;
		}
		
		/// <summary>
		/// Unknown keywords add a warning and count as normal 5, so wider and narrower also treat
		/// an unknown stored keyword as 5.
		/// </summary>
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
					context.AddWarning("Unknown font-stretch value.", value);
					return NormalStretch;
			}
		}
	}
}
