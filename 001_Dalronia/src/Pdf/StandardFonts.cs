namespace Dalronia.Pdf
{
	/// <summary>
	/// The standard 14 Type 1 fonts, which a reader supplies itself: their font dictionaries carry
	/// the base font name and no font program or widths.
	/// </summary>
	internal class StandardFonts
	{
		private static readonly string[] baseFonts = {
			"Times-Roman", "Times-Bold", "Times-Italic", "Times-BoldItalic",
			"Helvetica", "Helvetica-Bold", "Helvetica-Oblique", "Helvetica-BoldOblique",
			"Courier", "Courier-Bold", "Courier-Oblique", "Courier-BoldOblique",
			"Symbol", "ZapfDingbats" };

		/// <summary>
		/// Creates the font dictionary of a standard font. The name is the base font name upper-cased
		/// with hyphens turned into underscores, e.g. TIMES_ROMAN or HELVETICA_BOLDOBLIQUE. The twelve
		/// Times, Helvetica and Courier faces are written with WinAnsiEncoding, the codes their
		/// metrics (Drawing.Documents.PDF.FontTables) and PdfTextWriter use; Symbol and ZapfDingbats
		/// keep their built-in encodings.
		/// </summary>
		public static Font Create(Document document, string name)
		{
			string baseFont = null;
			foreach (string candidate in baseFonts)
			{
				if (candidate.ToUpper().Replace("-", "_") == name)
				{
					baseFont = candidate;
					break;
				}
			}
			if (baseFont == null)
				throw new System.ArgumentException("Not a standard font: " + name, "name");

			PdfDictionary dictionary = PdfFactory.CreateDictionary();
			dictionary["Type"] = PdfFactory.CreateName("Font");
			dictionary["Subtype"] = PdfFactory.CreateName("Type1");
			dictionary["BaseFont"] = PdfFactory.CreateName(baseFont);
			if (baseFont != "Symbol" && baseFont != "ZapfDingbats")
				dictionary["Encoding"] = PdfFactory.CreateName("WinAnsiEncoding");
			return new Font(dictionary);
		}
	}
}
