/*
 * Extends the entity reader with two lookup tables, each built on its first use per instance.
 * entities maps entity names (string keys) and matching characters (char keys) to a width string,
 * either an em fraction such as "1/6em" or "widthOf:" followed by a character. glyphs maps integer
 * codes to MathAlphabetEntry objects, and a missing key gives null.
 */
using System.Xml;
using System.Collections;

using Dalronia.Core;

namespace Dalronia.Xml
{
	internal class MathEntityReader : EntityTextReader
	{
		private Hashtable glyphs;
		private Hashtable entities;

		/// <summary>
		/// Each of these thirteen characters also appears as a char key in entities, so
		/// LookupEntity(char) finds a width for every one of them.
		/// </summary>
		public char[] SpaceCharacters = {(char)8194, (char)8195, (char)8196, (char)8197, (char)8287, (char)8203, (char)8201, (char)8202, (char)8199, (char)8200, (char)8290, (char)8289, (char)8291};

		public MathEntityReader() : base() 
		{
		}

		public MathEntityReader(System.IO.Stream stream) : base(stream)
		{
		}

		public MathEntityReader(string url) : base(url) 
		{
		}

		public string LookupEntity(string name)
		{
			if (entities == null)
				InitEntities();

			return entities[name] as string;
		}

		public string LookupEntity(char symbol)
		{
			if (entities == null)
				InitEntities();

			// Keys are typed: a char key never matches a string key with the same text, so
			// LookupEntity('x') and LookupEntity("x") search separate entries.
			return entities[symbol] as string;
		}

		public MathAlphabetEntry GetGlyph(int code)
		{
			if (glyphs == null)
				InitGlyphs();

			return glyphs[code] as MathAlphabetEntry;
		}

		private void InitGlyphs()
		{
			glyphs = new Hashtable();
			// The four codes in the 8517 to 8520 range map to italic letters at weight 400, and
			// the last entry uses the normal style.
			glyphs.Add(8517, new MathAlphabetEntry("D", Drawing.Fonts.FontStyle.Italic, 400));
			glyphs.Add(8518, new MathAlphabetEntry("d", Drawing.Fonts.FontStyle.Italic, 400));
			glyphs.Add(8519, new MathAlphabetEntry("e", Drawing.Fonts.FontStyle.Italic, 400));
			glyphs.Add(8520, new MathAlphabetEntry("i", Drawing.Fonts.FontStyle.Italic, 400));
			glyphs.Add(0x0332, new MathAlphabetEntry("¯", Drawing.Fonts.FontStyle.Normal, 400));
		}

		private void InitEntities()
		{
			// Hashtable.Add throws on a duplicate key, so each name and each character must appear
			// only once here. Several names, such as the negative spaces, share the "0em" width.
			entities = new Hashtable();

			entities.Add("ensp", "1/2em"); 
			entities.Add((char)8194, "1/2em");

			entities.Add("emsp", "1em");
			entities.Add((char)8195, "1em");

			entities.Add("emsp13", "1/3em");
			entities.Add((char)8196, "1/3em");

			entities.Add("emsp14", "1/4em");
			entities.Add((char)8197, "1/4em");

			entities.Add("MediumSpace", "4/18em");
			entities.Add((char)8287, "4/18em");

			entities.Add("NegativeMediumSpace", "0em");

			entities.Add("NegativeThickSpace", "0em");

			entities.Add("NegativeThinSpace", "0em");

			entities.Add("NegativeVeryThinSpace", "0em");

			entities.Add((char)8203, "0em");

			entities.Add("ThickSpace", "5/18em");

			entities.Add("thinsp", "1/6em"); 
			entities.Add("ThinSpace", "1/6em");
			entities.Add((char)8201, "1/6em");

			entities.Add("VeryThinSpace", "1/18em");
			entities.Add((char)8202, "1/18em");

			entities.Add("ZeroWidthSpace", "0em");

			entities.Add("numsp", "widthOf:1");
			entities.Add((char)8199, "widthOf:1");

			entities.Add("puncsp", "widthOf:,");
			entities.Add((char)8200, "widthOf:,");

			entities.Add("InvisibleTimes", "0em");
			entities.Add("it", "0em");
			entities.Add((char)8290, "0em");
			
			entities.Add("ApplyFunction", "0em");
			entities.Add("af", "0em");
			entities.Add((char)8289, "0em");
			
			entities.Add("InvisibleComma", "0em");
			entities.Add("ic", "0em");
			entities.Add((char)8291, "0em");
		}
	}
}
