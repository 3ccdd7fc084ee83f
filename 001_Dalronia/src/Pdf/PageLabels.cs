namespace Dalronia.Pdf
{
	/// <summary>
	/// The numbering style of a page label range (the S entry of a page label dictionary); None
	/// writes no S, so the labels of the range are the prefix alone.
	/// </summary>
	internal enum PageLabelStyle
	{
		None,
		Decimal,
		UpperRoman,
		LowerRoman,
		UpperLetters,
		LowerLetters,
	}

	/// <summary>
	/// The page labels of a document: the catalog's PageLabels number tree, kept as one Nums
	/// array of zero-based page indexes and label dictionaries, sorted by index. A range runs from
	/// its page to the page before the next range.
	/// </summary>
	internal class PageLabels
	{
		private Document document;

		public PageLabels(Document document)
		{
			this.document = document;
		}

		/// <summary>
		/// Starts a label range at the page (zero-based index): its labels have the style, the
		/// prefix and numbers counted from start. A range already starting at that page is
		/// replaced. The tree must label page 0, so when the first range starts later, page 0
		/// gets a range of plain decimal numbers.
		/// </summary>
		public void Add(int pageIndex, PageLabelStyle style, string prefix, int start)
		{
			PdfDictionary tree = document.Catalog["PageLabels"] as PdfDictionary;
			if (tree == null)
			{
				tree = PdfFactory.CreateDictionary();
				document.Catalog["PageLabels"] = tree;
			}
			PdfArray nums = tree["Nums"] as PdfArray;
			if (nums == null)
			{
				nums = PdfFactory.CreateArray();
				tree["Nums"] = nums;
			}

			PdfDictionary label = PdfFactory.CreateDictionary();
			string styleName = StyleName(style);
			if (styleName != null)
				label["S"] = PdfFactory.CreateName(styleName);
			if (prefix != null && prefix.Length > 0)
				label["P"] = PdfFactory.CreateTextString(prefix);
			if (start > 0 && start != 1)
				label["St"] = PdfFactory.CreateInteger(start);

			Put(nums, pageIndex, label);
			if (((PdfNumber)nums[0]).AsInt != 0)
			{
				PdfDictionary first = PdfFactory.CreateDictionary();
				first["S"] = PdfFactory.CreateName("D");
				Put(nums, 0, first);
			}
		}

		private static void Put(PdfArray nums, int pageIndex, PdfDictionary label)
		{
			int i = 0;
			for (; i + 1 < nums.Count; i += 2)
			{
				int index = ((PdfNumber)nums[i]).AsInt;
				if (index == pageIndex)
				{
					nums[i + 1] = label;
					return;
				}
				if (index > pageIndex)
					break;
			}
			nums.Insert(i, PdfFactory.CreateInteger(pageIndex));
			nums.Insert(i + 1, label);
		}

		private static string StyleName(PageLabelStyle style)
		{
			switch (style)
			{
				case PageLabelStyle.Decimal:
					return "D";
				case PageLabelStyle.UpperRoman:
					return "R";
				case PageLabelStyle.LowerRoman:
					return "r";
				case PageLabelStyle.UpperLetters:
					return "A";
				case PageLabelStyle.LowerLetters:
					return "a";
				default:
					return null;
			}
		}
	}
}
