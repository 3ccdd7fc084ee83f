namespace Dalronia.Pdf
{
	/// <summary>
	/// A page object of a document (a dictionary of type Page in the page tree).
	/// </summary>
	internal class Page : ActionBase
	{
		public static ActionBase Factory(PdfDirectObject obj) { return new Page(obj); }

		public Page(PdfDirectObject dictionary) : base(dictionary) { }
	}
}
