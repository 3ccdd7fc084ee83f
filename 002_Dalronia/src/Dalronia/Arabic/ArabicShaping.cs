/*
 * Maps Arabic letter code points to contextual presentation forms and a joining type, using a
 * static table that is filled on first use and shared by all callers. Both public lookups call
 * Load before reading, so callers need no setup step. A character without an entry comes back
 * unchanged from GetPresentationForm and gets -1 from GetJoiningType.
 */
using System.Collections.Generic;

namespace Dalronia.Arabic {
	internal class ArabicShaping {
		/// <summary>
		/// Lets Load fill the table only once, since Dictionary.Add throws on a key that is already
		/// present.
		/// </summary>
		private static bool loaded = false;
		private static Dictionary<int, GlyphForms> table = new Dictionary<int, GlyphForms>();

		private static void Load() {
			if (loaded)
				return;
			loaded = true;
			// Arguments after the character are the medial, initial and final forms, then the
			// joining type; a 0 form means the letter has none.
			table.Add(0x621, new GlyphForms(0x621, 0, 0, 0, -1));
			table.Add(0x622, new GlyphForms(0x622, 0xFE82, 0, 0xFE82, 0));
			table.Add(0x623, new GlyphForms(0x623, 0xFE84, 0, 0xFE84, 0));
			table.Add(0x624, new GlyphForms(0x624, 65158, 0, 65158, 0));
			table.Add(0x625, new GlyphForms(0x625, 0xFE88, 0, 0xFE88, 0));
			table.Add(0x626, new GlyphForms(0x626, 0xFE8C, 0xFE8B, 0xFE8A, 1));
			table.Add(0x627, new GlyphForms(0x627, 0xfe8e, 0, 0xfe8e, 0));
			table.Add(0x628, new GlyphForms(0x628, 0xFE92, 0xFE91, 0xFE90, 1));
			table.Add(0x629, new GlyphForms(0x629, 0xFE94, 0, 0xFE94, 0));
			table.Add(0x62A, new GlyphForms(0x62A, 0xfe98, 0xfe97, 0xfe96, 1));
			table.Add(0x62B, new GlyphForms(0x62B, 0xfe9c, 0xfe9b, 0xfe9a, 1));
			table.Add(0x62C, new GlyphForms(0x62C, 0xFEA0, 0xFE9F, 0xFE9E, 1));
			table.Add(0x62D, new GlyphForms(0x62d, 0xfea4, 0xfea3, 0xfea2, 1));
			table.Add(0x62E, new GlyphForms(0x62E, 0xFEA8, 0xFEA7, 0xFEA6, 1));
			table.Add(0x62F, new GlyphForms(0x62F, 0xFEAA, 0, 0xFEAA, 0));
			table.Add(0x630, new GlyphForms(0x630, 0xFEAC, 0, 0xFEAC, 0));
			table.Add(0x631, new GlyphForms(0x631, 0xFEAE, 0, 0xFEAE, 0));
			table.Add(0x632, new GlyphForms(0x632, 0xFEB0, 0, 0xFEB0, 0));
			table.Add(0x633, new GlyphForms(0x633, 0xFEB4, 0xFEB3, 0xFEB2, 1));
			table.Add(0x634, new GlyphForms(0x634, 0xFEB8, 0xFEB7, 0xFEB6, 1));
			table.Add(0x635, new GlyphForms(0x635, 0xFEBC, 0xFEBB, 0xFEBA, 1));
			table.Add(0x636, new GlyphForms(0x636, 0xFEC0, 0xFEBF, 0xFEBE, 1));
			table.Add(0x637, new GlyphForms(0x637, 0xFEC4, 0xFEC3, 0xFEC2, 1));
			table.Add(0x638, new GlyphForms(0x638, 65224, 65223, 65222, 1));
			table.Add(0x639, new GlyphForms(0x639, 0xFECC, 0xFECB, 0xFECA, 1));
			table.Add(0x63A, new GlyphForms(0x63A, 0xFED0, 0xFECF, 0xFECE, 1));
			table.Add(0x641, new GlyphForms(0x641, 0xFED4, 0xFED3, 0xFED2, 1));
			table.Add(0x642, new GlyphForms(0x642, 0xFED8, 0xFED7, 0xFED6, 1));
			table.Add(0x643, new GlyphForms(0x643, 0xFEDC, 0xFEDB, 0xFEDA, 1));
			table.Add(0x644, new GlyphForms(0x644, 0xFEE0, 0xFEDF, 0xFEDE, 1));
			table.Add(0x645, new GlyphForms(0x645, 0xFEE4, 0xFEE3, 0xFEE2, 1));
			table.Add(0x646, new GlyphForms(0x646, 0xfee8, 0xfee7, 0xfee6, 1));
			table.Add(0x647, new GlyphForms(0x647, 0xFEEC, 0xFEEB, 0xFEEA, 1));
			table.Add(0x648, new GlyphForms(0x648, 0xFEEE, 0, 0xFEEE, 0));
			table.Add(0x649, new GlyphForms(0x649, 64489, 64488, 0xFEF0, 1));
			table.Add(0x64A, new GlyphForms(0x64A, 0xFEF4, 0xFEF3, 0xFEF2, 1));

		}
		public static int GetPresentationForm(int character, int form) {
			Load();
			GlyphForms forms;
			// On a miss, TryGetValue leaves forms null, and that is how a character outside the
			// table is detected below.
			table.TryGetValue(character, out forms);
			if (forms == null)
				return character;
			// Form codes: 1 is final, 2 is initial and 3 is medial. Any other value, including 0
			// or a negative one, falls back to the isolated form. The stored value is returned as
			// is, with no further fallback.
			switch (form) {
				case 1:    return forms.Final;
				case 2:    return forms.Initial;
				case 3:    return forms.Medial;
				default:    return forms.Isolated;
			}
		}

		public static int GetJoiningType(int character) {
			Load();
			GlyphForms forms;
			table.TryGetValue(character, out forms);
			// An unknown character gets -1, which is also the last constructor argument of the
			// first table entry.
			if (forms == null)
				return -1;
			return forms.JoiningType;
		}
	}
}
