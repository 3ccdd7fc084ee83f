/*
 * Turns a CSS font-family list into an ordered list of font families. Parse splits the value at
 * commas, maps the generic keywords to the predefined families, strips single quotes from other
 * names and appends one family per entry. GetCount, GetFamily and the enumerator then read that
 * list in the same order.
 */
namespace Dalronia.Css {
	using System;
	using System.Collections;
	using System.Drawing.Text;
	using Dalronia.Xml;
	using ParseContext = Dalronia.Xml.XmlLoader;
	using FontFamily = Dalronia.Drawing.Fonts.FontFamily;

	internal class FontFamilyAttribute : StringAttribute {
		private ArrayList families;
		public bool isDefault;

		public FontFamilyAttribute(ParseContext context)
			: base(context) {
		}

		public FontFamilyAttribute(ParseContext context, string value)
			: base(context, value) {
		}

		public FontFamilyAttribute(ParseContext context, string value, string name)
			: base(context, value, name) {
		}

		protected override void Parse(string value) {
			if ((value == null) || (value.Length == 0)) {
				InitDefaults();
				return;
			}
			// InitDefaults runs first on every parse, so the list is rebuilt from scratch.
			// IsDefault becomes false once any entry is added.
			InitDefaults();
			// The names of installed system fonts are collected only so that capitalised generic
			// names can be checked against them below.
			InstalledFontCollection ifc = new InstalledFontCollection();
			ArrayList arList = new ArrayList();
			foreach (System.Drawing.FontFamily ff in ifc.Families) {
				arList.Add(ff.Name);
			}
			do {
				// The remaining text is trimmed on each pass, so spaces after a comma are dropped,
				// while spaces just before a comma stay in the entry.
				value = value.Trim();
				int commaIndex = value.IndexOf(",");
				string str;
				if (commaIndex == -1) {
					str = value;
					value = "";
				} else {
					str = value.Substring(0, commaIndex);
					value = value.Remove(0, commaIndex + 1);
				}
				bool again; // for "font-name" notation
				do {
					again = false;
					switch (str) {
						case "'serif'":
						case "serif":
							isDefault = false;
							families.Add(FontFamily.Serif2);
							break;
						case "'sans-serif'":
						case "'sans serif'":
						case "sans-serif":
						case "sans serif":
							isDefault = false;
							families.Add(FontFamily.SansSerif);
							break;
						case "'cursive'":
						case "cursive":
							isDefault = false;
							families.Add(FontFamily.Cursive2);
							break;
						case "'fantasy'":
						case "fantasy":
							isDefault = false;
							families.Add(FontFamily.Fantasy2);
							break;
						case "'monospace'":
						case "monospace":
							isDefault = false;
							families.Add(FontFamily.Monospace2);
							break;
						case "'Serif'":
						case "Serif":
						case "Sans-Serif":
						case "'Sans Serif'":
						case "Sans Serif":
						case "'Sans-Serif'":
						case "Monospace":
						case "'Monospace'":
						case "'Cursive'":
						case "'Fantasy'":
						case "Cursive":
						case "Fantasy":
							// With its quotes removed, a capitalised generic name is used as an
							// installed font when a font with that exact name exists. Otherwise it
							// is lowercased and matched again, so "'Sans Serif'" with no such font
							// becomes the generic sans-serif family.
							if (str.StartsWith("'") && str.EndsWith("'")) {
								str = str.Substring(1, str.Length - 2);
							}
							if (!arList.Contains(str)) {
								str = str.ToLower();
								again = true;
							} else {
								isDefault = false;
								families.Add(new FontFamily(str));
							}
							break;
						default:
							isDefault = false;
							// Any other entry is used as a font name after one pair of surrounding
							// single quotes is removed, so "'Times New Roman'" becomes Times New
							// Roman.
							if (str.StartsWith("'") && str.EndsWith("'")) {
								str = str.Substring(1, str.Length - 2);
							}
							families.Add(new FontFamily(str));
							break;
					}
				} while (again);
			} while (value.Length > 0);
		}

		public IEnumerator GetEnumerator() {
			return families.GetEnumerator();
		}

		public int GetCount() {
			return families.Count;
		}

		public FontFamily GetFamily(int position) {
			return (FontFamily)families[position];
		}

		protected override void InitDefaults() {
			isDefault = true;
			families = new ArrayList();
		}

		public bool IsDefault {
			get {
				return isDefault;
			}
			set {
				isDefault = value;
			}
		}
	}
}
