/*
 * Pairs a FontSubtype with a color space name and a component count, one row of ColorSpaceTable.
 */
namespace Dalronia.Fonts {
	// Описывает пространство цветов
	internal struct ColorSpaceEntry {
		public FontSubtype Kind;
		public string Name;
		public int Components;

		public ColorSpaceEntry(FontSubtype kind, string name, int components) {
			this.Kind = kind;
			this.Name = name;
			this.Components = components;
		}
	}
}
