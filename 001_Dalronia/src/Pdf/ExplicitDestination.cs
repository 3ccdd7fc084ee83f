namespace Dalronia.Pdf
{
	/// <summary>
	/// How an explicit destination shows its page: the whole page (/Fit) or the page's width
	/// scrolled to a top coordinate (/FitH top).
	/// </summary>
	internal enum DestinationFit
	{
		Page,
		Horizontal,
	}

	/// <summary>
	/// A destination given as an array: the page, then how it is shown (/Fit, /FitH top ...).
	/// </summary>
	internal class ExplicitDestination : Destination
	{
		internal ExplicitDestination(PdfDirectObject obj)
			: base(obj)
		{
		}

		/// <summary>
		/// A destination that shows the whole page; null without a page.
		/// </summary>
		public static ExplicitDestination Create(Page page)
		{
			if (page == null)
				return null;
			PdfArray array = PdfFactory.CreateArray();
			array.Add(page.Content.HoldingObject);
			array.Add(PdfFactory.CreateName("Fit"));
			return new ExplicitDestination(array);
		}

		public DestinationFit Mode
		{
			get { return ((PdfName)Array[1]).Value == "FitH" ? DestinationFit.Horizontal : DestinationFit.Page; }
			set { Array[1] = PdfFactory.CreateName(value == DestinationFit.Horizontal ? "FitH" : "Fit"); }
		}

		/// <summary>
		/// The top coordinate a /FitH destination scrolls to.
		/// </summary>
		public double Top
		{
			get
			{
				PdfNumber top = Array[2] as PdfNumber;
				return top == null ? 0 : top.AsDouble;
			}
			set { Array[2] = PdfFactory.CreateReal(value); }
		}

		private PdfArray Array
		{
			get { return (PdfArray)Content; }
		}
	}
}
