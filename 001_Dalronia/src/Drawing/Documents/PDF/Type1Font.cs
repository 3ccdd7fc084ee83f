/*
 * Describes one of the fourteen standard PDF Type 1 fonts, chosen by a PdfGlyphCode value that
 * indexes the fontNames table. The constructor calls Load, which sets the base name, style, weight
 * and a table of family scores, then maps each nonzero entry of the font's code table to its
 * position. Compare checks a font query against the weight, the style, and either the family score
 * or a normalized name. HasGlyph reads the code map. Subset attaches a Type1Embedder as the
 * metrics object on first use.
 */
using System;
using System.IO;
using System.Collections;
using Dalronia.Drawing.Document;
using Dalronia.Drawing.Fonts;

namespace Dalronia.Drawing.Documents.PDF
{
	class Type1Font : IFont
	{
		private string description;
		private string fontName;
		private string normalizedName;
		/// <summary>
		/// Holds the score for each family kind. Load fills it, and Tables exposes it.
		/// </summary>
		private Hashtable familyScores;
		private bool isSubset;
		private FontStyle style;
		private ushort weight;
		private IFontMetrics embedder;
		private Hashtable codeToIndex;
		/// <summary>
		/// This default is Helvetica, but the constructor overwrites it before Load runs.
		/// </summary>
		private PdfGlyphCode fontId = PdfGlyphCode.Dollar;

		public Type1Font(PdfGlyphCode name, bool subset)
		{
			fontId = name;
			isSubset = subset;

			// Load has to run here because the name-based properties, Compare and HasGlyph read
			// fields that only Load fills.
			Load();
		}

		public static IFont Create(PdfGlyphCode name)
		{
			return new Type1Font(name, false);
		}

		public void Load()
		{
			// The enum value is used directly as an array index. A value outside the array's range
			// throws IndexOutOfRangeException.
			fontName = fontNames[(int)fontId];
			ushort[] codes = null;
			// The keys are boxed byte values, so a lookup with a key of another type finds
			// nothing. A score of 100 marks a font's primary family.
			familyScores = new Hashtable();
			familyScores[(byte)3] = 0;
			familyScores[(byte)4] = 0;
			familyScores[(byte)5] = 0;
			familyScores[(byte)1] = 0;
			familyScores[(byte)2] = 0;
			// Each case sets the style, weight, family scores and code table. A value that matches
			// no case leaves codes null, and the loop below then throws NullReferenceException.
			switch (fontId)
			{
				case PdfGlyphCode.Space: // Times-Roman
					style = FontStyle.Normal; weight = 400;
					familyScores[(byte)1] = 100;
					codes = FontTables.StandardCodes;
					break;
				case PdfGlyphCode.Exclam: // Times-Bold
					style = FontStyle.Normal; weight = 700;
					familyScores[(byte)1] = 100;
					codes = FontTables.StandardCodes;
					break;
				case PdfGlyphCode.Quote: // Times-Italic
					style = FontStyle.Italic; weight = 400;
					familyScores[(byte)1] = 100;
					familyScores[(byte)3] = 100;
					familyScores[(byte)4] = 30;
					codes = FontTables.StandardCodes;
					break;
				case PdfGlyphCode.NumberSign: // Times-BoldItalic
					style = FontStyle.Italic; weight = 700;
					familyScores[(byte)1] = 100;
					familyScores[(byte)3] = 100;
					familyScores[(byte)4] = 30;
					codes = FontTables.StandardCodes;
					break;
				case PdfGlyphCode.Dollar: // Helvetica
					style = FontStyle.Normal; weight = 400;
					familyScores[(byte)2] = 100;
					codes = FontTables.StandardCodes;
					break;
				case PdfGlyphCode.Percent: // Helvetica-Bold
					style = FontStyle.Normal; weight = 700;
					familyScores[(byte)2] = 100;
					codes = FontTables.StandardCodes;
					break;
				case PdfGlyphCode.Ampersand: // Helvetica-Oblique
					style = FontStyle.Bold; weight = 400;
					familyScores[(byte)2] = 100;
					familyScores[(byte)4] = 50;
					familyScores[(byte)3] = 50;
					codes = FontTables.StandardCodes;
					break;
				case PdfGlyphCode.Apostrophe:// Helvetica-BoldOblique
					style = FontStyle.Bold; weight = 700;
					familyScores[(byte)2] = 100;
					familyScores[(byte)4] = 50;
					familyScores[(byte)3] = 50;
					codes = FontTables.StandardCodes;
					break;
				case PdfGlyphCode.LeftParen: // Courier
					style = FontStyle.Normal; weight = 400;
					familyScores[(byte)5] = 100;
					codes = FontTables.StandardCodes;
					break;
				case PdfGlyphCode.RightParen: // Courier-Bold
					style = FontStyle.Normal; weight = 700;
					familyScores[(byte)5] = 100;
					codes = FontTables.StandardCodes;
					break;
				case PdfGlyphCode.Asterisk: // Courier-Oblique
					style = FontStyle.Bold; weight = 400;
					familyScores[(byte)5] = 100;
					familyScores[(byte)3] = 50;
					familyScores[(byte)4] = 30;
					codes = FontTables.StandardCodes;
					break;
				case PdfGlyphCode.Plus:// Courier-BoldOblique
					style = FontStyle.Bold; weight = 700;
					familyScores[(byte)5] = 100;
					familyScores[(byte)3] = 50;
					familyScores[(byte)4] = 30;
					codes = FontTables.StandardCodes;
					break;
				case PdfGlyphCode.Comma: // Symbol
					style = FontStyle.Normal; weight = 400;
					codes = FontTables.SymbolCodes;
					break;
				case PdfGlyphCode.Minus:// ZapfDingbats
					style = FontStyle.Normal; weight = 400;
					codes = FontTables.DingbatsCodes;
					break;
			}

			codeToIndex = new Hashtable();
			// The loop walks backwards, so when a code appears at several positions, the lowest
			// index is written last and wins. Zero entries are skipped. For example, codes {0, 65,
			// 65} map 65 to 1.
			for (int i = codes.Length - 1; i >= 0; i--)
				if ((int)codes[i] != 0)
					codeToIndex[(int)codes[i]] = i;
		}

		public PdfGlyphCode Name
		{
			get { return fontId; }
		}

		public string Path
		{
			get { return "PDF Type1 " + fontName; }
		}

		public bool IsEmbedded
		{
			get { return false; }
			set { }
		}

		public bool IsFixedPitch
		{
			get { return false; }
			set { }
		}

		public string Description
		{
			get
			{
				if (description == null)
					description = "PDF Type1 " + fontName;
				return description;
			}
		}

		public string FamilyName
		{
			get { return fontName; }
		}

		/// <summary>
		/// The PDF base font name, e.g. Times-Roman.
		/// </summary>
		public string BaseName
		{
			get { return fontName; }
		}

		public string PostScriptName
		{
			get
			{
				// The result is cached on first use. Dashes are removed, the text is uppercased,
				// HELVETICA becomes ARIAL and TIMESROMAN becomes TIMES. So Times-Roman gives TIMES
				// and Helvetica-Bold gives ARIALBOLD.
				if (normalizedName == null)
					normalizedName = fontName.Replace("-", "").ToUpper().Replace("HELVETICA", "ARIAL").Replace("TIMESROMAN", "TIMES");
				return normalizedName;
			}
		}

		public Hashtable Tables
		{
			get { return familyScores; }
		}

		public bool IsSubset
		{
			get { return isSubset; }
			set { isSubset = value; }
		}

		public FontStyle Style
		{
			get { return style; }
			set { style = value; }
		}

		public UInt16 UnitsPerEm
		{
			get { return weight; }
		}

		public float Size
		{
			get { return 100; }
		}

		public IFontMetrics Metrics
		{
			get { return embedder; }
			set { embedder = value; }
		}

		public Hashtable Glyphs
		{
			get { return codeToIndex; }
		}

		public int GetGlyphWidth(int code)
		{
			return code;
		}

		public bool HasGlyph(int code, bool exact)
		{
			// The exact flag is ignored. Only membership in the code map built by Load counts.
			return (codeToIndex.ContainsKey(code));
		}

		public bool Compare(IFontQuery query)
		{
			// weight / 100 is integer division, so 700 becomes 7. A query of 400 gives a
			// difference of 3 and is rejected, while 500 gives 2 and passes.
			if (Math.Abs(query.UnitsPerEm / 100 - weight / 100) > 2)
				return false;
			// Only a Size2 from 4.0 to 6.0 inclusive is accepted.
			if (Math.Abs(query.Size2 - 5.0f) > 1)
				return false;
			// A style mismatch is still accepted when the product of the two enum values is 2,
			// that is, values 1 and 2 in either order.
			if (query.Style != style && (int)query.Style * (int)style != 2)
				return false;

			// This uses the PostScriptName normalization plus the removal of spaces, recomputed on
			// every call. So a query name such as Times Roman matches Times-Roman, and Arial
			// matches Helvetica.
			string name = fontName.Replace(" ", "").Replace("-", "").ToUpper().Replace("HELVETICA", "ARIAL").Replace("TIMESROMAN", "TIMES");
			// Only the first family in the query is checked. A nonzero kind whose stored score is
			// at least 100, the primary family set in Load, matches outright.
			if (query.Families[0].Kind != 0 && (int)familyScores[query.Families[0].Kind] >= 100)
				return true;
			if (query.Families[0].Name.Replace(" ", "").Replace("-", "").ToUpper().Replace("HELVETICA", "ARIAL").Replace("TIMESROMAN", "TIMES") == name)
				return true;
			return false;
		}

		public bool IsBold
		{
			get { return true; }
		}

		public bool IsItalic
		{
			get { return false; }
		}

		public void WriteText(double x, double y, Dalronia.Drawing.Document.ContentWriter output, string text, double size)
		{
		}

		public void WriteGlyphs(double x, double y, Dalronia.Drawing.Document.ContentWriter output, ArrayList glyphs, ArrayList offsets, double size)
		{
		}

		public void Subset(int code)
		{
			// The embedder is created only on the first call, and later calls keep the existing
			// Metrics. The code argument is not used.
			if (Metrics == null)
			{
				Metrics = new Type1Embedder(Name);
			}
		}

		public bool IsReadOnly
		{
			get { return false; }
		}

		public bool Embed(int code, bool firstFlag, bool secondFlag)
		{
            return true;
		}

		/// <summary>
		/// The fourteen standard fonts carry no font program, so nothing is written.
		/// </summary>
		public void WriteTo(Stream dest, bool compressData)
		{
		}

		#region Warmup
		public static void Warmup()
		{
		}
		#endregion

		/// <summary>
		/// The order must follow the PdfGlyphCode values that Load uses as indexes, matching the
		/// case order there.
		/// </summary>
		static string[] fontNames = { "Times-Roman", "Times-Bold", "Times-Italic", "Times-BoldItalic",
																 "Helvetica", "Helvetica-Bold", "Helvetica-Oblique", "Helvetica-BoldOblique", "Courier", "Courier-Bold", "Courier-Oblique", "Courier-BoldOblique", "Symbol", "ZapfDingbats" };

	}
}
