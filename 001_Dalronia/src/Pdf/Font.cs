namespace Dalronia.Pdf
{
	/// <summary>
	/// A font resource: the typed face of a /Type /Font dictionary. Value is the dictionary that
	/// the document writer stores as the direct value of the font's indirect object.
	/// </summary>
	internal class Font : ActionBase
	{
		public Font(PdfDirectObject content) : base(content) { }

		/// <summary>
		/// The font dictionary.
		/// </summary>
		public PdfDirectObject Value
		{
			get { return Content; }
		}
	}
}
