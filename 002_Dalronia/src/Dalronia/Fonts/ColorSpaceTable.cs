/*
 * Maps each color space kind to a name and an operand count using a list built once in the static
 * constructor. All three lookups scan that list linearly and return the first match. When nothing
 * matches they return 0, null or FontSubtype.Unknown.
 */
using System.Collections;

namespace Dalronia.Fonts {
	// Отвечает за сопоставление
	// имя цветового пространства=номер на ваше усмотрение=неизвестно
	// и также функция определения числа операнда цвета для данного пространства
	internal class ColorSpaceTable {

		/// <summary>
		/// Holds boxed ColorSpaceEntry structs, so each lookup unboxes them with a cast.
		/// </summary>
		static ArrayList entries;

		static ColorSpaceTable() {
			entries = new ArrayList();
			entries.Add(new ColorSpaceEntry(FontSubtype.DeviceRgb, "DeviceRGB", 3));
			entries.Add(new ColorSpaceEntry(FontSubtype.DeviceCmyk, "DeviceCMYK", 4));
			entries.Add(new ColorSpaceEntry(FontSubtype.DeviceGray, "DeviceGray", 1));
			entries.Add(new ColorSpaceEntry(FontSubtype.CieBasedAbc, "CIEBasedABC", 8));
			entries.Add(new ColorSpaceEntry(FontSubtype.CieBasedA, "CIEBasedA", 8));
			entries.Add(new ColorSpaceEntry(FontSubtype.CieBasedDef, "CIEBasedDEF", 4));
			entries.Add(new ColorSpaceEntry(FontSubtype.CieBasedDefg, "CIEBasedDEFG", 8));
			entries.Add(new ColorSpaceEntry(FontSubtype.Separation, "Separation", 3));
			entries.Add(new ColorSpaceEntry(FontSubtype.DeviceN, "DeviceN", 1));
			entries.Add(new ColorSpaceEntry(FontSubtype.Indexed, "Indexed", 3));
			entries.Add(new ColorSpaceEntry(FontSubtype.Pattern, "Pattern", 9));
		}

		// Узнать число параметров цвета
		public static int ComponentCount(FontSubtype kind) {
			// A kind absent from the table yields 0 components.
			for (int i = 0; i < entries.Count; i++)
				if (((ColorSpaceEntry)entries[i]).Kind == kind)
					return ((ColorSpaceEntry)entries[i]).Components;
			return 0;
		}

		// Определить по типу имя цветового пространства
		public static string Name(FontSubtype kind) {
			for (int i = 0; i < entries.Count; i++)
				if (((ColorSpaceEntry)entries[i]).Kind == kind)
					return ((ColorSpaceEntry)entries[i]).Name;
			return null;
		}

		// Определить по имени цветового пространства его тип
		public static FontSubtype FindKind(string name) {
			// Uses string ==, an ordinal case-sensitive comparison, so "devicergb" finds nothing
			// and returns Unknown.
			for (int i = 0; i < entries.Count; i++)
				if (((ColorSpaceEntry)entries[i]).Name == name)
					return ((ColorSpaceEntry)entries[i]).Kind;
			return FontSubtype.Unknown;
		}
	}
}
