/*
 * Maps between one-byte character codes, glyph names and glyph indices for a font whose encoding
 * is either the name StandardEncoding or an array of names. The tables are built lazily on the
 * first lookup, and misses resolve to .notdef or 0.
 */
using System;
using System.Collections.Generic;

namespace Dalronia.Fonts
{
	internal class GlyphEncoding : Encoding
	{
		private const string NotDefName = ".notdef";

		private IFontObject encodingObject;
		private PsDictionary charStrings;
		private bool loaded;
		private int characterCount;
		/// <summary>
		/// Has fixed 256 slots, one per one-byte code.
		/// </summary>
		private string[] codeToName = new string[256];
		private Dictionary<string, int> nameToCode = new Dictionary<string, int>();
		private Dictionary<int, string> glyphToName = new Dictionary<int, string>();
		private Dictionary<string, int> nameToGlyph = new Dictionary<string, int>();

		public GlyphEncoding(IFontObject encodingObject, PsDictionary charStrings, int characterCount)
		{
			this.encodingObject = encodingObject;
			this.charStrings = charStrings;
			this.characterCount = characterCount;
		}

		/// <summary>
		/// A name that appears at several codes maps back to the last code added.
		/// </summary>
		private void Add(int code, string name)
		{
			this.codeToName[code] = name;
			this.nameToCode[name] = code;
		}

		private void Add(string name, int glyph)
		{
			this.nameToGlyph[name] = glyph;
			this.glyphToName[glyph] = name;
		}

		private void Load()
		{
			if (this.loaded) return;

			int code;
			switch (this.encodingObject.Type)
			{
				case PdfObjectType.Name:
					// Any other encoding name is rejected with an exception.
					if (((PsName)this.encodingObject).Value != "StandardEncoding")
						throw new Exception("Incorrect Encoding");
					for (code = 0; code < 256; code++)
						Add(code, CffTables.StandardEncodingNames[code]);
					break;

				case PdfObjectType.Array:
					var array = (PsArray)this.encodingObject;
					for (code = 0; code < array.Count; code++)
						Add(code, ((PsName)array[code]).Value);
					// Codes past the end of the array are padded with .notdef.
					for (; code < 256; code++)
						Add(code, NotDefName);
					break;

				default:
					throw new Exception("Incorrect Encoding");
			}

			if (this.charStrings != null)
			{
				// The value under the first key decides the numbering. If it is numeric, every
				// name takes its own number as its glyph index; otherwise the names are numbered
				// from 1 in key order and .notdef is fixed at 0. For example, keys A, B, .notdef,
				// C without numbers give A=1, B=2, C=3.
				int glyph = 1;
				bool hasIndices = false;
				foreach (PsName key in this.charStrings.Keys)
				{
					hasIndices = this.charStrings[key] is INumericObject;
					break;
				}
				if (!hasIndices)
					Add(NotDefName, 0);

				foreach (PsName key in this.charStrings.Keys)
				{
					if (key.Value == NotDefName) continue;
					if (hasIndices)
						glyph = (this.charStrings[key] as INumericObject).IntValue;
					Add(key.Value, glyph);
					glyph++;
				}
			}
			this.loaded = true;
		}

		public override string GetName(int glyph)
		{
			if (glyph <= 0) return NotDefName;
			Load();
			string name;
			if (!this.glyphToName.TryGetValue(glyph, out name)) return NotDefName;
			return name;
		}

		public string GlyphNameOf(int code)
		{
			// Code 0 and codes above 255 return .notdef without loading the tables.
			if (code > 255 || code <= 0) return NotDefName;
			Load();
			return this.codeToName[code];
		}

		public override int GetCodeByName(string name)
		{
			if (name == NotDefName) return 0;
			Load();
			int glyph;
			if (!this.nameToGlyph.TryGetValue(name, out glyph)) return 0;
			return glyph;
		}

		/// <summary>
		/// Treats the input as a one-byte code and goes from code to name to glyph, returning 0 at
		/// any miss.
		/// </summary>
		public override int GetCodeByUnicode(int code)
		{
			if (code > 255 || code <= 0) return 0;
			Load();
			string name = this.codeToName[code];
			int glyph;
			if (!this.nameToGlyph.TryGetValue(name, out glyph)) return 0;
			return glyph;
		}

		/// <summary>
		/// Goes from glyph to name to code, so a glyph whose name is absent from the encoding
		/// yields 0.
		/// </summary>
		public override int GetUnicodeByCode(int glyph)
		{
			if (glyph <= 0) return 0;
			Load();
			string name;
			if (!this.glyphToName.TryGetValue(glyph, out name)) return 0;
			int code;
			if (!this.nameToCode.TryGetValue(name, out code)) return 0;
			return code;
		}

		public int GetCodeForName(string name)
		{
			if (name == NotDefName) return 0;
			Load();
			int code;
			if (!this.nameToCode.TryGetValue(name, out code)) return 0;
			return code;
		}

		public override int CharacterCount { get { return this.characterCount; } }
	}
}
