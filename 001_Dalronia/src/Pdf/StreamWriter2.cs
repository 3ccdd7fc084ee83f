namespace Dalronia.Pdf
{
	using System.Collections;

	/// <summary>
	/// The pages of a document in their order: Add appends a page to the page tree's Kids and
	/// counts it.
	/// </summary>
	internal class StreamWriter2 : IEnumerable
	{
		private Document document;
		private ArrayList pages = new ArrayList();

		public StreamWriter2(Document document)
		{
			this.document = document;
		}

		public int Count
		{
			get { return pages.Count; }
		}

		public Page this[int index]
		{
			get { return (Page)pages[index]; }
		}

		/// <summary>
		/// The page a reference points to, or null when it is none of the document's pages.
		/// </summary>
		public Page this[PdfIndirectObject reference]
		{
			get
			{
				foreach (Page page in pages)
				{
					if (page.Content == reference.Direct)
						return page;
				}
				return null;
			}
		}

		/// <summary>
		/// A new empty page at the end of the document.
		/// </summary>
		public Page Add()
		{
			PdfDictionary root = document.Catalog["Pages"] as PdfDictionary;
			PdfArray kids = root["Kids"] as PdfArray;
			PdfDictionary dictionary = PdfFactory.CreateDictionary();
			dictionary["Type"] = PdfFactory.CreateName("Page");
			dictionary["Parent"] = document.Catalog["Pages", false];
			kids.Add(document.IndirectObjects.Add(dictionary));
			root["Count"] = PdfFactory.CreateInteger(kids.Count);
			Page page = Resources.Get(dictionary, typeof(Page)) as Page;
			pages.Add(page);
			return page;
		}

		public IEnumerator GetEnumerator()
		{
			return pages.GetEnumerator();
		}
	}
}
