using Dalronia.n0001;

namespace Dalronia.Core
{
	internal class InkAnnotation : MarkupAnnotation
	{
		//{{GLOBAL
		public const string InkSubtype = "Ink";
		//}}GLOBAL

		//{{LOCALATTRIBUTES
		private NestedRangeCollection inkPaths = null;
		//}}LOCALATTRIBUTES

		//{{CONSTRUCTORS
		public InkAnnotation(PdfDictionary dictionary) : base(dictionary)
		{
		}
		//}}CONSTRUCTORS
		private static InkAnnotation Create(Bounds bounds)
		{
			// This overload is private, so callers must use one that also sets InkPaths.
			PdfDictionary dictionary = PdfObjectFactory.CreateDictionary();
			dictionary["Subtype"] = PdfObjectFactory.CreateName(InkSubtype);
			InkAnnotation annotation = Resources.Get(dictionary, typeof(InkAnnotation)) as InkAnnotation;
			annotation.Bounds = bounds;
			PdfObjectFactory.RegisterObject(dictionary);
			return annotation; 
		}
		/// <summary>
		/// Creates Ink annotation
		/// </summary>
		/// <param name="bounds">Rectangle of annotation</param>
		/// <param name="paths">Ink list</param>
		public static InkAnnotation Create(Bounds bounds, NestedRangeCollection paths)
		{
			InkAnnotation annotation = Create(bounds);
			annotation.InkPaths = paths;
			return annotation;
		}
		/// <summary>
		/// Creates Ink annotation
		/// </summary>
		/// <param name="bounds">Rectangle of annotation</param>
		/// <param name="paths">Ink list</param>
		/// <param name="borderStyle">Border Style</param>
		public static InkAnnotation Create(Bounds bounds, NestedRangeCollection paths, BorderDictionary borderStyle)
		{
			InkAnnotation annotation = Create(bounds);
			annotation.InkPaths = paths;
			annotation.BorderStyle = borderStyle;
			return annotation;
		}

		/// <summary>
		/// Ink List
		/// </summary>
		public NestedRangeCollection InkPaths
		{
			get
			{
				// Wraps whatever InkList holds, even if it is absent, and the wrapper is built
				// only once.
				if(inkPaths == null)
					inkPaths = new NestedRangeCollection(Dictionary["InkList"] as PdfDirectObject);
				return inkPaths;
			}
			set
			{
				// The cache and the InkList entry are replaced together, so the getter returns the
				// object just assigned. Value must not be null.
				inkPaths = value;
				Dictionary["InkList"] = inkPaths.DirectObject;
			}
		}
	}
}
