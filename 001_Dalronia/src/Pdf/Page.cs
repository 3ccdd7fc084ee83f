namespace Dalronia.Pdf
{
	/// <summary>
	/// A page object of a document (a dictionary of type Page in the page tree).
	/// </summary>
	internal partial class Page : ActionBase
	{
		public static ActionBase Factory(PdfDirectObject obj) { return new Page(obj); }

		public Page(PdfDirectObject dictionary) : base(dictionary) { }

		/// <summary>
		/// The content streams of the page (its Contents entry).
		/// </summary>
		public PageContents Contents
		{
			get { return new PageContents(this); }
		}

		/// <summary>
		/// The annotations of the page (its Annots array, made when the page has none).
		/// </summary>
		public AnnotationList Annotations
		{
			get
			{
				PdfArray annots = Dictionary["Annots"] as PdfArray;
				if (annots == null)
				{
					annots = PdfFactory.CreateArray();
					Dictionary["Annots"] = annots;
				}
				return Dalronia.Pdf.Resources.Get(annots, typeof(AnnotationList)) as AnnotationList;
			}
		}
	}
}
