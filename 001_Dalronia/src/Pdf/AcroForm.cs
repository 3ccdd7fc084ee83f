namespace Dalronia.Pdf
{
	/// <summary>
	/// The interactive form of a document: the catalog's AcroForm dictionary.
	/// </summary>
	internal class AcroForm : ActionBase
	{
		public static ActionBase Factory(PdfDirectObject obj) { return new AcroForm(obj); }

		public AcroForm(PdfDirectObject dictionary) : base(dictionary) { }

		/// <summary>
		/// The form dictionary.
		/// </summary>
		public PdfDirectObject DirectObject
		{
			get { return Content; }
		}
	}
}
