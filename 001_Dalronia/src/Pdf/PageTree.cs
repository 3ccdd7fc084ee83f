namespace Dalronia.Pdf
{
	/// <summary>
	/// The page tree of a document: the catalog's Pages dictionary (Kids and Count), made when the
	/// catalog has none.
	/// </summary>
	internal partial class PageTree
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
		/// The named destinations of the document (the catalog's Dests dictionary).
		/// </summary>
		public DestinationTable Destinations
		{
			get { return new DestinationTable(document); }
		}

		/// <summary>
		/// The same table, as the writer fills it.
		/// </summary>
		public DestinationTable NamedDestinations
		{
			get { return Destinations; }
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

		/// <summary>
		/// Looks named destinations up in the catalog's Dests dictionary; an entry is the
		/// destination array itself or a dictionary whose D entry holds it.
		/// </summary>
		internal partial class DestinationTable
		{
			private Document document;

			public DestinationTable(Document document)
			{
				this.document = document;
			}

			/// <summary>
			/// The destination of the name, or null.
			/// </summary>
			public Destination this[string name]
			{
				get
				{
					PdfDictionary dests = document.Catalog["Dests"] as PdfDictionary;
					if (dests == null)
						return null;
					PdfObject target = dests[name];
					if (target is PdfDictionary)
						target = ((PdfDictionary)target)["D"];
					return target == null ? null : Resources.Get(target, typeof(Destination)) as Destination;
				}
				set
				{
					PdfDictionary dests = document.Catalog["Dests"] as PdfDictionary;
					if (dests == null)
					{
						dests = PdfFactory.CreateDictionary();
						document.Catalog["Dests"] = dests;
					}
					dests[name] = value.Content;
				}
			}
		}
	}
}
