namespace Dalronia.Pdf
{
	/// <summary>
	/// The page tree of a document: the catalog's Pages dictionary (Kids and Count), made when the
	/// catalog has none.
	/// </summary>
	internal class PageTree
	{
		private Document document;

		public PageTree(Document document)
		{
			this.document = document;
			if (document.Catalog["Pages"] as PdfDictionary == null)
			{
				PdfDictionary root = PdfFactory.CreateDictionary();
				root["Type"] = PdfFactory.CreateName("Pages");
				root["Kids"] = PdfFactory.CreateArray();
				root["Count"] = PdfFactory.CreateInteger(0);
				document.Catalog["Pages"] = document.IndirectObjects.Add(root);
			}
		}

		/// <summary>
		/// The page a reference points to, or null when it is no page dictionary.
		/// </summary>
		public Page this[PdfIndirectObject reference]
		{
			get
			{
				PdfDictionary page = reference.Direct as PdfDictionary;
				if (page == null || !(page["Type"] is PdfName) || ((PdfName)page["Type"]).Value != "Page")
					return null;
				return Resources.Get(page, typeof(Page)) as Page;
			}
		}
	}
}
