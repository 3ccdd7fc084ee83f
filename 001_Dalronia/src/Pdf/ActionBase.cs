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

		/// <summary>
		/// The wrapper of an action dictionary by its S entry (GoTo, URI, Launch); any other kind
		/// is a plain Action. The Create methods set S before they wrap, so this sees it.
		/// </summary>
		public static ActionBase Factory(PdfDirectObject obj)
		{
			PdfDictionary dictionary = obj as PdfDictionary;
			PdfName kind = dictionary == null ? null : dictionary["S"] as PdfName;
			switch (kind == null ? null : kind.Value)
			{
				case GoToAction.Type: return new GoToAction(obj);
				case UriAction.Type: return new UriAction(obj);
				case LaunchAction.Type: return new LaunchAction(obj);
			}
			return new Action(obj);
		}

		/// <summary>
		/// The kind of action its S entry names (JavaScript is ThreadOptions.Action); a missing or
		/// unknown S throws.
		/// </summary>
		public ThreadOptions ActionType
		{
			get
			{
				PdfName kind = Dictionary == null ? null : Dictionary["S"] as PdfName;
				switch (kind == null ? null : kind.Value)
				{
					case "GoTo": return ThreadOptions.GoTo;
					case "GoToR": return ThreadOptions.GoToRemote;
					case "Launch": return ThreadOptions.Launch;
					case "Thread": return ThreadOptions.Thread;
					case "URI": return ThreadOptions.Uri;
					case "Sound": return ThreadOptions.Sound;
					case "Movie": return ThreadOptions.Movie;
					case "Hide": return ThreadOptions.Hide;
					case "Named": return ThreadOptions.Named;
					case "SubmitForm": return ThreadOptions.SubmitForm;
					case "ResetForm": return ThreadOptions.ResetForm;
					case "ImportData": return ThreadOptions.ImportData;
					case "JavaScript": return ThreadOptions.Action;
					case "SetOCGState": return ThreadOptions.SetOcgState;
					case "Rendition": return ThreadOptions.Rendition;
					case "Trans": return ThreadOptions.Transition;
				}
				throw new PdfException("Unknown action type");
			}
		}
	}
}
