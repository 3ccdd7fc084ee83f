using Dalronia.n0001;

namespace Dalronia.Core
{
	/// <summary>
	/// This is not a markup note: it derives from PdfAnnotation directly and is linked to one
	/// through Parent.
	/// </summary>
	internal class PopupAnnotation : PdfAnnotation
	{
		//{{GLOBAL
		public const string PopupSubtype = "Popup";
		//}}GLOBAL

		//{{CONSTRUCTORS
		public PopupAnnotation(PdfDictionary dictionary): base(dictionary)
		{
		}
		//}}CONSTRUCTORS

		/// <summary>
		/// Creates Popup annotation
		/// </summary>
		/// <param name="bounds">Rectangle for annotation</param>
		public static PopupAnnotation Create(Bounds bounds)
		{
			PdfDictionary dictionary = PdfObjectFactory.CreateDictionary();
			dictionary["Subtype"] = PdfObjectFactory.CreateName(PopupSubtype);
			PopupAnnotation annotation = Resources.Get(dictionary, typeof(PopupAnnotation)) as PopupAnnotation;
			annotation.Bounds = bounds;
			PdfObjectFactory.RegisterObject(dictionary);
			return annotation;
		}
		/// <summary>
		/// Creates Popup annotation
		/// </summary>
		/// <param name="bounds">Rectangle for annotation</param>
		/// <param name="parent">Parent</param>
		public static PopupAnnotation Create(Bounds bounds, PdfAnnotation parent)
		{
			PopupAnnotation annotation = Create(bounds);
			// Parent is written after Create has registered the dictionary, on that same
			// dictionary.
			annotation.Parent = parent;
			return annotation;
		}
		/// <summary>
		/// Creates Popup annotation
		/// </summary>
		/// <param name="bounds">Rectangle for annotation</param>
		/// <param name="open">Whether the popup is initially open</param>
		public static PopupAnnotation Create(Bounds bounds, bool open)
		{
			PopupAnnotation annotation = Create(bounds);
			annotation.Open = open;
			return annotation;
		}

		/// <summary>
		/// Creates Popup annotation
		/// </summary>
		/// <param name="bounds">Rectangle for annotation</param>
		/// <param name="parent">Parent</param>
		/// <param name="open">Whether the popup is initially open</param>
		public static PopupAnnotation Create(Bounds bounds, PdfAnnotation parent, bool open)
		{
			// Parent and Open are independent entries, so the order of these two assignments does
			// not matter.
			PopupAnnotation annotation = Create(bounds);
			annotation.Parent = parent;
			annotation.Open = open;
			return annotation;
		}


		/// <summary>
		/// Annotation's parent
		/// </summary>
		public PdfAnnotation Parent
		{
			get
			{
				// A missing Parent reads as null; a present one is requested as a PdfAnnotation.
				PdfDictionary baseObject = Dictionary["Parent"] as PdfDictionary;
				if(baseObject == null)
					return null;
				return Resources.Get(baseObject, typeof(PdfAnnotation)) as PdfAnnotation;
			}
			set
			{
				// Value must not be null, since its BaseObject is stored directly.
				Dictionary["Parent"] = value.BaseObject;
			}
		}


		/// <summary>
		/// Whether the popup is initially open
		/// </summary>
		public bool Open
		{
			get
			{
				PdfBoolean baseObject = Dictionary["Open"] as PdfBoolean;
				// A missing Open reads as false, meaning closed.
				if(baseObject == null)
					return false;
				return baseObject.Value;
			}
			set
			{
				Dictionary["Open"] = PdfObjectFactory.CreateBoolean(value);
			}
		}
	}
}
