/*
 * Builds a lookup from short script tags to BaselineMode values, where a tag's position in
 * ScriptCodes is the numeric value of its enum member. Tags not in the table map to
 * BaselineMode.Unknown.
 */
using System.Collections;

namespace Dalronia.Core {
	/// <summary>
	/// Maps script tags to their enumeration values.
	/// </summary>
	internal class ScriptTags {
		public static string[] ScriptCodes = new string[]
			{
				"", "common", "latn", "grek", "cyrl", "armn", "hebr", "arab", "syrc", "thaa", "deva", "beng", "guru", "gujr", "orya", "taml", "telu", "knda", "mlym",
				"sinh", "thai", "lao ", "tibt", "mymr", "geor", "hang", "ethi", "cher", "cans", "ogam", "runr", "khmr", "mong", "hira", "kana", "bopo", "hani", "yi  ",
				"", "", "", "", "", "", "", "",  "",  "",  "",  "",  "",  "",  "",  "brai", ""  };

		private static IDictionary tagMap;

		static ScriptTags()
		{
			tagMap = new Hashtable();
			// Empty entries fill unused positions and are left out of the map.
			for (int i=0;i<ScriptCodes.Length;i++)
			{
				string tag = ScriptCodes[i];
				if (tag.Length>0)
				{
					tagMap[tag] = (BaselineMode)i;
				}
			}
		}

		public static BaselineMode ParseScript(string tag) {
			// Lookup is exact, including padding spaces in the table entries; a missing tag yields
			// null from the Hashtable.
			object value = tagMap[tag];
			if (value == null) return BaselineMode.Unknown;
			else return (BaselineMode)value;			
		}
	}
}
