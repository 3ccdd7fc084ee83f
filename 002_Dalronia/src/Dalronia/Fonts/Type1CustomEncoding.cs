/*
 * Maps character codes 0 to 255, glyph names and glyph indices for a Type 1 font, using its
 * Encoding value and CharStrings dictionary. Load runs once, on the first lookup that needs it. It
 * fills the code-to-name tables from StandardEncoding or an explicit array, then numbers the
 * CharStrings names as glyphs. Lookups go code to name to glyph and back, returning ".notdef" or 0
 * when a step is missing.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Dalronia.Fonts
{
	internal class Type1CustomEncoding : Encoding
	{
		DictValue encodingValue = null;
		PsDictionary charStrings;
		private static string NotDefName = ".notdef";
		bool isLoaded = false;
		int codePage;
		/// <summary>
		/// This array is indexed by character code, from 0 to 255.
		/// </summary>
		string[] codeNames = new string[256];
		private Dictionary<string, int> nameToCode = new Dictionary<string, int>();
		private Dictionary<int, string> glyphToName = new Dictionary<int, string>();
		private Dictionary<string, int> nameToGlyph = new Dictionary<string, int>();

		public Type1CustomEncoding(DictValue encodingValue, PsDictionary charStrings, int codePage)
		{
			this.encodingValue = encodingValue;
			this.charStrings = charStrings;
			this.codePage = codePage;
		}

		/// <summary>
		/// The argument order picks the overload: (code, name) fills the code tables and (name,
		/// glyph) fills the glyph tables. A repeated name overwrites its earlier entry, so
		/// nameToCode keeps the last code given for a name.
		/// </summary>
		private void Add(int code, string name)
		{
			codeNames[code] = name;
			nameToCode[name] = code;
		}
		
		private void Add(string name, int glyphIndex)
		{
			nameToGlyph[name] = glyphIndex;
			glyphToName[glyphIndex] = name;
		}

		private void Load()
		{
			if (isLoaded)
				return;
			
			switch(encodingValue.Type)
			{
				case PsObjectType.Name:
				{
					if (((PsName)encodingValue).Value != "StandardEncoding")
						throw new System.Exception("Incorrect Encoding");
					for(int i = 0; i < 256; i++)
						Add( i, CffOperators.n45BA[i]);
					break;
				}
				case PsObjectType.Array:
				{
					PsArray array = (PsArray)encodingValue;
					int i;
					// Array elements past 256 are ignored, a shorter array is padded with
					// ".notdef", and every element must be a PsName.
					for(i = 0; i < array.Count && i < codeNames.Length; i++)
						Add( i, ((PsName)array[i]).Value);
					for(; i < 256; i++)
						Add( i, NotDefName);
					break;
				}
				default:
					throw new System.Exception("Incorrect Encoding");
			}
			
			if (charStrings != null)
			{
				int glyphIndex = 1;
				
				// Only the first key is checked. If its value is a NumberObject, every value is
				// read as an explicit index. Otherwise names are numbered 1, 2, 3 in key order,
				// with ".notdef" at 0.
				bool hasIndices = false;
				foreach(PsName key in charStrings.Keys)
				{
					if (!(charStrings[key] is NumberObject))
						break;
					hasIndices = true;
					break;
				}
				
				if (!hasIndices)
					Add(NotDefName, 0);
				
				foreach(PsName key in charStrings.Keys)
				{
					// ".notdef" is skipped, so it never takes a sequential number.
					if (key.Value != NotDefName)
					{
						if (hasIndices)
							glyphIndex = (charStrings[key] as NumberObject).AsInt;
						Add(key.Value, glyphIndex);
						glyphIndex++;
					}
				}
			}
			isLoaded = true;
		}

		public override string GetName(int glyphIndex)
		{
			if (glyphIndex <= 0)
				return NotDefName;
			Load();
			string name;
			if (!glyphToName.TryGetValue(glyphIndex, out name))
				return NotDefName;
			return name;
		}

		public string GetNameForCode(int code)
		{
			// Code 0 returns ".notdef" without looking at the table.
			if (code > 255 || code <= 0)
				return NotDefName;
			Load();
			return codeNames[code];
		}

		public override int GetGlyphIndex(string name)
		{
			if (name == NotDefName)
				return 0;
			Load();
			int glyphIndex;
			if (!nameToGlyph.TryGetValue(name, out glyphIndex))
				return 0;
			return glyphIndex;
		}

		public override int GetGlyphIndex(int code)
		{
			if (code > 255 || code <= 0)
				return 0;
			Load();
			string name = codeNames[code];
			int glyphIndex;
			if (!nameToGlyph.TryGetValue(name, out glyphIndex))
				return 0;
			return glyphIndex;
		}

		public override int GetCharCode(int glyphIndex)
		{
			if (glyphIndex <= 0)
				return 0;
			Load();
			string name;
			if (!glyphToName.TryGetValue(glyphIndex, out name))
				return 0;
			int code;
			if (!nameToCode.TryGetValue(name, out code))
				return 0;
			return code;
		}

		public int GetCharCode(string name)
		{
			if (name == NotDefName)
				return 0;
			Load();
			int code;
			if (!nameToCode.TryGetValue(name, out code))
				return 0;
			return code;
		}

		public override int CodePage
		{
			get { return codePage; }
		}
	}
}
