namespace Dalronia.Pdf
{
	/// <summary>
	/// An annotation dictionary (Type Annot) of a page.
	/// </summary>
	internal class Annotation : ActionBase
	{
		/// <summary>
		/// The annotation flags (F entry).
		/// </summary>
		[System.Flags]
		internal enum AnnotationFlags
		{
			None = 0,
			Invisible = 1,
			Hidden = 2,
			Print = 4,
			NoZoom = 8,
			NoRotate = 16,
			NoView = 32,
			ReadOnly = 64,
			Locked = 128,
			ToggleNoView = 256,
		}

		public static ActionBase Factory(PdfDirectObject obj) { return new Annotation(obj); }

		public Annotation(PdfDirectObject dictionary) : base(dictionary) { }

		public AnnotationFlags Flags
		{
			get
			{
				PdfNumber flags = Dictionary["F"] as PdfNumber;
				return flags == null ? AnnotationFlags.None : (AnnotationFlags)flags.AsInt;
			}
			set { Dictionary["F"] = PdfFactory.CreateInteger((long)value); }
		}

		/// <summary>
		/// The action run when the annotation is activated (A entry).
		/// </summary>
		public ActionBase Action
		{
			get { return Dalronia.Pdf.Resources.Get(Dictionary["A"], typeof(Action)) as ActionBase; }
			set { Dictionary["A"] = value.Content; }
		}

		/// <summary>
		/// The actions run on the annotation's other triggers (AA entry).
		/// </summary>
		public AnnotationActions AdditionalActions
		{
			get { return Dalronia.Pdf.Resources.Get(Dictionary["AA"], typeof(AnnotationActions)) as AnnotationActions; }
			set { Dictionary["AA"] = value.Content; }
		}

		/// <summary>
		/// The border style (BS entry), made when the annotation has none.
		/// </summary>
		public BorderSettings Border
		{
			get
			{
				PdfDictionary style = Dictionary["BS"] as PdfDictionary;
				if (style == null)
				{
					style = PdfFactory.CreateDictionary();
					Dictionary["BS"] = style;
				}
				return new BorderSettings(style);
			}
		}

		/// <summary>
		/// A border style dictionary: the width of the border in points (W).
		/// </summary>
		internal class BorderSettings
		{
			private PdfDictionary dictionary;

			public BorderSettings(PdfDictionary dictionary)
			{
				this.dictionary = dictionary;
			}

			public double Width
			{
				get
				{
					PdfNumber width = dictionary["W"] as PdfNumber;
					return width == null ? 1 : width.AsDouble;
				}
				set { dictionary["W"] = PdfFactory.CreateReal(value); }
			}
		}
	}

	/// <summary>
	/// A link annotation: a rectangle of the page that goes to a destination or runs an action.
	/// </summary>
	internal class LinkAnnotation : Annotation
	{
		public static new ActionBase Factory(PdfDirectObject obj) { return new LinkAnnotation(obj); }

		public LinkAnnotation(PdfDirectObject dictionary) : base(dictionary) { }

		/// <summary>
		/// A link over the bounds of the area.
		/// </summary>
		public static LinkAnnotation Create(Dalronia.Core.Quadrilateral position)
		{
			Dalronia.Core.Rectangle2 bounds = position.ToRect();
			PdfDictionary dictionary = PdfFactory.CreateDictionary();
			dictionary["Type"] = PdfFactory.CreateName("Annot");
			dictionary["Subtype"] = PdfFactory.CreateName("Link");
			PdfArray rect = PdfFactory.CreateArray();
			rect.Add(PdfFactory.CreateReal(bounds.Left));
			rect.Add(PdfFactory.CreateReal(bounds.Bottom));
			rect.Add(PdfFactory.CreateReal(bounds.Right));
			rect.Add(PdfFactory.CreateReal(bounds.Top));
			dictionary["Rect"] = rect;
			return Dalronia.Pdf.Resources.Get(dictionary, typeof(LinkAnnotation)) as LinkAnnotation;
		}
	}
}
