namespace Dalronia.Pdf
{
	/// <summary>
	/// An array of annotations (the form of a page's Annots entry).
	/// </summary>
	internal class AnnotationList : ActionBase
	{
		public static ActionBase Factory(PdfDirectObject obj) { return new AnnotationList(obj); }

		public AnnotationList(PdfDirectObject array) : base(array) { }

		public static AnnotationList Create()
		{
			return new AnnotationList(PdfFactory.CreateArray());
		}

		/// <summary>
		/// Appends the annotation's dictionary.
		/// </summary>
		public void Add(Annotation annotation)
		{
			((PdfArray)Content).Add(annotation.Content);
		}

		/// <summary>
		/// The array.
		/// </summary>
		public PdfDirectObject DirectObject
		{
			get { return Content; }
		}
	}
}
