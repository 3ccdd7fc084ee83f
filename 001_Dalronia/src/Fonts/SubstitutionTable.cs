using System;
using System.Collections;
using System.IO;

namespace Dalronia.Fonts
{
	/// <summary>
	/// Reads an OpenType 'GSUB' table (glyph substitution) as the OpenType specification lays it
	/// out: the script list (script, language systems, their feature indices), the feature list
	/// (feature tag, lookup indices) and the lookup list. Single substitutions (lookup type 1)
	/// give the contextual forms FontFile2 asks for by feature, ligature substitutions (type 4)
	/// the ligatures; extension lookups (type 7) are followed. Other lookup types are not used.
	/// A ligature is given as a list: the ligature glyph first, then the component glyphs that
	/// follow the first one (whose ligatures are asked for).
	/// </summary>
	internal class SubstitutionTable
	{
		private const int SingleSubstitution = 1;
		private const int LigatureSubstitution = 4;
		private const int ExtensionSubstitution = 7;

		private byte[] data;
		private int scriptList;
		private int featureList;
		private int lookupList;

		/// <summary>
		/// An empty table: no substitutes, no ligatures.
		/// </summary>
		public SubstitutionTable()
		{
			data = null;
		}

		public SubstitutionTable(Stream table)
		{
			Load(table);
		}

		public SubstitutionTable(Stream table, bool fromStart)
		{
			if (fromStart && table.CanSeek)
				table.Seek(0, SeekOrigin.Begin);
			Load(table);
		}

		private void Load(Stream table)
		{
			MemoryStream copy = new MemoryStream();
			byte[] buffer = new byte[4096];
			int read;
			while ((read = table.Read(buffer, 0, buffer.Length)) > 0)
				copy.Write(buffer, 0, read);
			data = copy.ToArray();
			if (data.Length < 10)
			{
				data = null;
				return;
			}
			scriptList = UInt16(4);
			featureList = UInt16(6);
			lookupList = UInt16(8);
		}

		private int UInt16(int offset)
		{
			if (offset < 0 || offset + 2 > data.Length)
				return 0;
			return (data[offset] << 8) | data[offset + 1];
		}

		private int Int16(int offset)
		{
			return (short)UInt16(offset);
		}

		private int UInt32(int offset)
		{
			if (offset < 0 || offset + 4 > data.Length)
				return 0;
			return (data[offset] << 24) | (data[offset + 1] << 16) | (data[offset + 2] << 8) | data[offset + 3];
		}

		private string Tag(int offset)
		{
			if (offset < 0 || offset + 4 > data.Length)
				return "";
			return new string(new char[] { (char)data[offset], (char)data[offset + 1], (char)data[offset + 2], (char)data[offset + 3] });
		}

		/// <summary>
		/// The coverage index of a glyph, -1 when the coverage table does not list it.
		/// </summary>
		private int CoverageIndex(int coverage, int glyph)
		{
			int format = UInt16(coverage);
			if (format == 1)
			{
				int count = UInt16(coverage + 2);
				for (int i = 0; i < count; i++)
				{
					if (UInt16(coverage + 4 + 2 * i) == glyph)
						return i;
				}
			}
			else if (format == 2)
			{
				int count = UInt16(coverage + 2);
				for (int i = 0; i < count; i++)
				{
					int record = coverage + 4 + 6 * i;
					int start = UInt16(record);
					int end = UInt16(record + 2);
					if (glyph >= start && glyph <= end)
						return UInt16(record + 4) + glyph - start;
				}
			}
			return -1;
		}

		/// <summary>
		/// The offset of the script table for a tag; DFLT stands in for a script the font lacks.
		/// </summary>
		private int FindScript(string script)
		{
			if (data == null || scriptList == 0)
				return 0;
			int count = UInt16(scriptList);
			int fallback = 0;
			for (int i = 0; i < count; i++)
			{
				int record = scriptList + 2 + 6 * i;
				string tag = Tag(record);
				if (tag == script)
					return scriptList + UInt16(record + 4);
				if (tag == "DFLT")
					fallback = scriptList + UInt16(record + 4);
			}
			return fallback;
		}

		/// <summary>
		/// The lookup indices of the features of a script's default language system, all features
		/// when feature is null, or only those with that tag.
		/// </summary>
		private ArrayList FindLookups(string script, string feature)
		{
			ArrayList lookups = new ArrayList();
			int scriptTable = FindScript(script);
			if (scriptTable == 0 || featureList == 0)
				return lookups;
			int langSys = UInt16(scriptTable);
			if (langSys == 0)
			{
				// No default language system: the first one listed.
				if (UInt16(scriptTable + 2) == 0)
					return lookups;
				langSys = UInt16(scriptTable + 4 + 4);
			}
			langSys += scriptTable;
			ArrayList features = new ArrayList();
			int required = UInt16(langSys + 2);
			if (required != 0xFFFF)
				features.Add(required);
			int featureCount = UInt16(langSys + 4);
			for (int i = 0; i < featureCount; i++)
				features.Add(UInt16(langSys + 6 + 2 * i));
			int total = UInt16(featureList);
			foreach (int index in features)
			{
				if (index >= total)
					continue;
				int record = featureList + 2 + 6 * index;
				if (feature != null && Tag(record) != feature)
					continue;
				int featureTable = featureList + UInt16(record + 4);
				int lookupCount = UInt16(featureTable + 2);
				for (int j = 0; j < lookupCount; j++)
				{
					int lookup = UInt16(featureTable + 4 + 2 * j);
					if (!lookups.Contains(lookup))
						lookups.Add(lookup);
				}
			}
			lookups.Sort();
			return lookups;
		}

		/// <summary>
		/// The lookup type and the offsets of the subtables of a lookup, extension lookups
		/// resolved.
		/// </summary>
		private int GetSubtables(int lookupIndex, ArrayList subtables)
		{
			if (data == null || lookupList == 0 || lookupIndex >= UInt16(lookupList))
				return 0;
			int lookup = lookupList + UInt16(lookupList + 2 + 2 * lookupIndex);
			int type = UInt16(lookup);
			int count = UInt16(lookup + 4);
			for (int i = 0; i < count; i++)
			{
				int subtable = lookup + UInt16(lookup + 6 + 2 * i);
				if (type == ExtensionSubstitution && UInt16(subtable) == 1)
				{
					int extensionType = UInt16(subtable + 2);
					subtables.Add(subtable + UInt32(subtable + 4));
					if (i == count - 1)
						type = extensionType;
				}
				else
				{
					subtables.Add(subtable);
				}
			}
			return type;
		}

		private int SingleSubstitute(int subtable, int glyph)
		{
			int format = UInt16(subtable);
			int index = CoverageIndex(subtable + UInt16(subtable + 2), glyph);
			if (index < 0)
				return -1;
			if (format == 1)
				return (glyph + Int16(subtable + 4)) & 0xFFFF;
			if (format == 2 && index < UInt16(subtable + 4))
				return UInt16(subtable + 6 + 2 * index);
			return -1;
		}

		private void AddLigatures(int subtable, int glyph, ArrayList result)
		{
			if (UInt16(subtable) != 1)
				return;
			int index = CoverageIndex(subtable + UInt16(subtable + 2), glyph);
			if (index < 0 || index >= UInt16(subtable + 4))
				return;
			int ligatureSet = subtable + UInt16(subtable + 6 + 2 * index);
			int count = UInt16(ligatureSet);
			for (int i = 0; i < count; i++)
			{
				int ligature = ligatureSet + UInt16(ligatureSet + 2 + 2 * i);
				ArrayList entry = new ArrayList();
				entry.Add(UInt16(ligature));
				int components = UInt16(ligature + 2);
				for (int j = 1; j < components; j++)
					entry.Add(UInt16(ligature + 4 + 2 * (j - 1)));
				result.Add(entry);
			}
		}

		private ArrayList CollectLigatures(ArrayList lookups, int glyph)
		{
			ArrayList result = new ArrayList();
			foreach (int lookupIndex in lookups)
			{
				ArrayList subtables = new ArrayList();
				if (GetSubtables(lookupIndex, subtables) != LigatureSubstitution)
					continue;
				foreach (int subtable in subtables)
					AddLigatures(subtable, glyph, result);
			}
			return result;
		}

		/// <summary>
		/// The glyph a feature (for example init, medi, fina, isol, vert) puts in place of a glyph
		/// for a script; -1 when there is none.
		/// </summary>
		public int FindSubstitute(int glyph, string script, string feature)
		{
			if (data == null)
				return -1;
			foreach (int lookupIndex in FindLookups(script, feature))
			{
				ArrayList subtables = new ArrayList();
				if (GetSubtables(lookupIndex, subtables) != SingleSubstitution)
					continue;
				foreach (int subtable in subtables)
				{
					int substitute = SingleSubstitute(subtable, glyph);
					if (substitute != -1)
						return substitute;
				}
			}
			return -1;
		}

		/// <summary>
		/// The ligatures that start with a glyph in the features of a script.
		/// </summary>
		public ArrayList GetSubstitutions(int glyph, string script)
		{
			if (data == null)
				return new ArrayList();
			return CollectLigatures(FindLookups(script, null), glyph);
		}

		/// <summary>
		/// The ligatures that start with a glyph, in every ligature lookup of the table.
		/// </summary>
		public ArrayList GetLigatures(int glyph)
		{
			if (data == null || lookupList == 0)
				return new ArrayList();
			ArrayList all = new ArrayList();
			int count = UInt16(lookupList);
			for (int i = 0; i < count; i++)
				all.Add(i);
			return CollectLigatures(all, glyph);
		}
	}
}
