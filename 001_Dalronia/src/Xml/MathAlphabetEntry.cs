/*
 * Read-only record of the text, font style and numeric weight to draw a glyph with.
 * MathEntityReader fills its glyph table with these.
 */
using System.Xml;


using Dalronia.Core;
using Dalronia.Drawing.Fonts;

namespace Dalronia.Xml
{
	internal class MathAlphabetEntry
	{
		private string text;
		private FontStyle style;
		private int weight;

		public MathAlphabetEntry(string pName, FontStyle pStyle, int pWeight)
		{
			text = pName;
			style = pStyle;
			weight = pWeight;
		}

		public string Text
		{
			get { return text; }
		}

		public FontStyle Style
		{
			get { return style; }
		}

		public int Weight
		{
			get { return weight; }
		}
	}
}
