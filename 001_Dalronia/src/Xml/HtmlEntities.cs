/*
 * Maps entity names to the characters they stand for, using a table the static constructor loads
 * once from an embedded resource. GetEntity, GetEntityValue and GetCodePoint all read that shared
 * Hashtable and differ only in returning the character string, the stored hex text or the parsed
 * number. Unknown names give an empty string or zero rather than an error.
 */
namespace Dalronia.Xml {
	using System;
	using System.Collections;
	using System.Xml;
	using System.IO;
	using System.Reflection;

	/// <summary>
	/// Provides way to get entity number from its name from static structure.
	/// </summary>
	internal class HtmlEntities {

		#region Vars

		/// <summary>
		/// Static reference to Etities hashtable.
		/// </summary>
		private static Hashtable entities;

		#endregion

		#region Constructors

		/// <summary>
		/// Static constructor, initializes entity hashtable.
		/// </summary>
		static HtmlEntities() {
			entities = new Hashtable();
			Stream stream = null;
			// If no resource name ends with Entities.dat, the table stays empty and every lookup
			// returns its unknown result.
			foreach(string name in Assembly.GetExecutingAssembly().GetManifestResourceNames()) {
				if(name.EndsWith("Entities.dat")) {
					stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(name);
					break;
				}
			}
			if(stream != null) {
				StreamReader sr = new StreamReader(stream);
				// The resource holds pairs of lines, an entity name followed by its code point in
				// hexadecimal. Hashtable.Add throws on a repeated name, and that exception fails
				// type initialization.
				while(sr.Peek() != -1) {
					string sLine = sr.ReadLine();
					string value = sr.ReadLine();
					entities.Add(sLine, value);
				}
			}
		}

		#endregion

		#region Methods

		/// <summary>
		/// Returns character instance of an entity with a given name.
		/// </summary>
		/// <param name="name">Entity name.</param>
		/// <returns>The character string, or an empty string if unknown.</returns>
		public static string GetEntity(string name) {
			string s = entities[name] as string;
			if(s == null) {
				return "";
			}

			// The stored text is hex, so for example 00A0 parses to 160, which fits in one UTF-16
			// char.
			int val = int.Parse(s, System.Globalization.NumberStyles.HexNumber);
			if (val <= 0x0ffff) {
				return ((char) val).ToString();
			} else {
				return GetSurrogateString(val);
			}

		}

		/// <summary>
		/// Returns char value of an entity with a given name.
		/// </summary>
		/// <param name="name">Entity name.</param>
		/// <returns>The hexadecimal value, or an empty string if unknown.</returns>
		public static string GetEntityValue(string name) {
			string s = entities[name] as string;
			if(s == null) {
				return "";
			} else {
				return s;
			}
		}

		/// <summary>
		/// Returns int value of an entity with a given name.
		/// </summary>
		/// <param name="name">Entity name.</param>
		/// <returns>The code point, or 0 if unknown.</returns>
		public static int GetCodePoint(string name) {
			string s = entities[name] as string;
			if(s == null) {
				return 0;
			} else {
				return int.Parse(s, System.Globalization.NumberStyles.HexNumber);
			}
		}

		private static string GetSurrogateString(int number) {
			// Builds a UTF-16 surrogate pair. For 0x1F600, number becomes 0xF600, hi is 0x3D, high
			// is 0xD83D and low is 0xF600 - 0xF400 + 0xDC00 = 0xDE00.
			number -= 0x010000;
			int hi = (number >> 10);
			int high = hi + 0xD800;
			int low = number - (1024 * hi) + 0xDC00;
			string ret = ((char) high).ToString();
			ret += (char) low;
			return ret;
		}

		#endregion
	}
}
