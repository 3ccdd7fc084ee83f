/*
 * Builds a Hashtable of Style2 objects keyed by style id from a w:styles element, reading each
 * w:style up to the element's closing tag. Document defaults are read but not stored here. Styles
 * are collected first and then indexed.
 */
namespace Dalronia.WordML {
	internal class StyleTable {
		public StyleTable() {
			InitializeStyles();
		}
		public StyleTable(WordMlReader reader) {
			InitializeStyles();
			ReadStyles(reader);
		}
		protected void ReadStyles(WordMlReader reader) {
			System.Collections.ArrayList readStyles = new System.Collections.ArrayList();
			reader.MoveToElement();
			if (!reader.IsEmptyElement) {
				while (reader.Read() && (reader.NodeType != System.Xml.XmlNodeType.EndElement || !reader.Name.Equals("w:styles"))) {
					switch (reader.Name) {
						case "w:docDefaults":
							new DocumentDefaults(reader);
							break;
						case "w:style":
							readStyles.Add(new Style2(reader));
							break;
					}
				}
			}
			// A later style with the same id replaces the earlier one, and a style without an id
			// is left out.
			for (int index = 0; index < readStyles.Count; index++) {
				Style2 style = readStyles[index] as Style2;
				if (style.GetStyleId() != null) {
					if (styles.Contains(style.GetStyleId()))
						styles.Remove(style.GetStyleId());
					styles.Add(style.GetStyleId(), style);
				}
			}
		}
		public System.Collections.Hashtable GetStyles() {
			return styles;
		}
		protected void InitializeStyles() {
			styles = new System.Collections.Hashtable();
		}
		private System.Collections.Hashtable styles;
	}
}
