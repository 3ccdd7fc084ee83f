namespace Dalronia.Pdf
{
	/// <summary>
	/// Base of the classes that give a PDF object (most often a dictionary) a typed face. The
	/// wrapped object stays the one stored in the document; the wrapper only reads and writes it.
	/// </summary>
	internal class ActionBase
	{
		private PdfDirectObject content;

		public ActionBase(PdfDirectObject content)
		{
			this.content = content;
		}

		/// <summary>
		/// The wrapped object.
		/// </summary>
		public PdfDirectObject Content
		{
			get { return content; }
		}

		/// <summary>
		/// The wrapped object as a dictionary, or null when it is not one.
		/// </summary>
		public PdfDictionary Dictionary
		{
			get { return content as PdfDictionary; }
		}

		/// <summary>
		/// The resource dictionary of the wrapped object (a page, form or pattern), or null.
		/// </summary>
		public Resources Resources
		{
			get
			{
				PdfDictionary dictionary = Dictionary;
				PdfDictionary resources = dictionary == null ? null : dictionary["Resources"] as PdfDictionary;
				return resources == null ? null : new Resources(resources);
			}
		}

		/// <summary>
		/// The same as Dictionary.
		/// </summary>
		public PdfDictionary Entries
		{
			get { return content as PdfDictionary; }
		}
	}

	/// <summary>
	/// An action dictionary (S names its kind).
	/// </summary>
	internal class Action : ActionBase
	{
		public Action(PdfDirectObject dictionary) : base(dictionary) { }
	}
}
