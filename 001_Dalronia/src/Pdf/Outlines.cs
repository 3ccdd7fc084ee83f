namespace Dalronia.Pdf
{
	/// <summary>
	/// The outline (bookmark) root of a document: the catalog's Outlines dictionary.
	/// </summary>
	internal class Outlines : ActionBase
	{
		public static ActionBase Factory(PdfDirectObject obj) { return new Outlines(obj); }

		public Outlines(PdfDirectObject dictionary) : base(dictionary) { }

		/// <summary>
		/// An empty outline root, stored as an indirect object under the catalog's Outlines key.
		/// </summary>
		public static Outlines Create(PdfDictionary catalog)
		{
			PdfDictionary root = PdfFactory.CreateDictionary();
			root["Type"] = PdfFactory.CreateName("Outlines");
			root["Count"] = PdfFactory.CreateInteger(0);
			catalog["Outlines"] = PdfFactory.CreateIndirect(root);
			Outlines result = new Outlines(root);
			root.Metadata = result;
			return result;
		}
	}
}
