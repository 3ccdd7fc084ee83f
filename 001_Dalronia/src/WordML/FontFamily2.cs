/*
 * Holds a run's main font name from w:ascii and its complex-script font name from w:cs, which are
 * read from an element's attributes, set by string, or copied from another instance.
 */
namespace Dalronia.WordML
{
	using System;
	using System.Collections;
	
	/// <summary>
	/// property w:cs
	/// </summary>
	internal class FontFamily2
	{
		private string ascii;
		private string complexScript;
		private ArrayList asciiNames;

		public FontFamily2()
		{
			Reset();
		}

		public FontFamily2(FontFamily2 other)
		{
			Reset();

			if (other == null)
			{
				return;
			}

			ascii = other.GetAscii();
			complexScript = other.GetComplexScript();
		}

		public FontFamily2(string value)
		{
			Reset();

			ascii = value;
		}

		public FontFamily2(WordMlReader reader)
		{
			Reset();

			ReadFontFamily(reader);
		}

		protected void ReadFontFamily(WordMlReader reader)
		{
			if (reader.HasAttributes)
			{
				string value = null;

				value = reader.GetAttribute("w:ascii");

				if (value != null && value.Length != 0)
				{
					// Reset makes a fresh list for each instance, so after one read the list holds
					// at most the single w:ascii name.
					asciiNames.Add(value);
				}

				// The names are joined with commas and the trailing separator is removed, so
				// w:ascii="Arial" gives "Arial, " and then "Arial". Concatenating onto a null
				// ascii yields just the appended text.
				for (int i = 0; i < asciiNames.Count; i++)
				{
					ascii = ascii + asciiNames[i] + ", ";
				}

				if (ascii != null && ascii.EndsWith(", "))
				{
					ascii = ascii.Remove(ascii.Length - 2, 2);
				}

				value = reader.GetAttribute("w:cs");

				// w:cs is stored as read, so a missing attribute sets null.
				complexScript = value;
			}

			reader.MoveToElement();
		}

		public string GetAscii()
		{
			return ascii;
		}
		// Other name of GetAscii, the main font of a run.
		public string GetValue() { return GetAscii(); }
		// Other names of GetValue, as the writers call them.
		public string GetState() { return GetValue(); }

		public void SetAscii(string value)
		{
			ascii = value;
		}

		public string GetComplexScript()
		{
			return complexScript;
		}
		// Other name of GetComplexScript.
		public string GetComplexScriptFont() { return GetComplexScript(); }

		public void SetComplexScript(string value)
		{
			complexScript = value;
		}

		protected void Reset()
		{
			ascii = null;
			complexScript = null;

			asciiNames = new ArrayList();
		}
	}
}
