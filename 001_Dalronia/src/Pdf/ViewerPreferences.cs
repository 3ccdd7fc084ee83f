namespace Dalronia.Pdf
{
	/// <summary>
	/// The catalog's ViewerPreferences dictionary (how a viewer shows the document).
	/// </summary>
	internal class ViewerPreferences : ActionBase
	{
		public static ActionBase Factory(PdfDirectObject obj) { return new ViewerPreferences(obj); }

		public ViewerPreferences(PdfDirectObject dictionary) : base(dictionary) { }
	}
}
