namespace Dalronia.Pdf
{
	/// <summary>
	/// A file specification: a string, or a dictionary whose UF or F entry names the file.
	/// </summary>
	internal class ExternalResource
	{
		private PdfDirectObject content;

		public ExternalResource(PdfDirectObject content)
		{
			this.content = content;
		}

		/// <summary>
		/// True when the specification names a file.
		/// </summary>
		public bool IsValid
		{
			get { return Path != null; }
		}

		/// <summary>
		/// The file name, or null. UF (a text string) is preferred to F, as PDF 1.7 asks.
		/// </summary>
		public string Path
		{
			get
			{
				PdfString text = content as PdfString;
				if (text != null)
					return text.Value;
				PdfDictionary dictionary = content as PdfDictionary;
				if (dictionary == null)
					return null;
				text = dictionary["UF"] as PdfString;
				if (text == null)
					text = dictionary["F"] as PdfString;
				return text == null ? null : text.Value;
			}
		}
	}
}
