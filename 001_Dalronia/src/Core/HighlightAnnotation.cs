using Dalronia.n0001;

namespace Dalronia.Core
{
	internal class HighlightAnnotation : TextMarkupAnnotation
	{
		//{{GLOBAL
		/// <summary>
		/// Annotation type name
		/// </summary>
		public const string HighlightSubtype = "Highlight";
		//}}GLOBAL

		//{{CONSTRUCTORS
		public HighlightAnnotation(PdfDictionary dictionary): base(dictionary)
		{
		}
		//}}CONSTRUCTORS
		/// <summary>
		/// Creates Highlight annotation
		/// </summary>
		/// <param name="bounds">Rectangle in which all text must be highlighted</param>
		/// <param name="quadPoints">Quad points</param>
		public static HighlightAnnotation Create(Bounds bounds, PointCollection quadPoints)
		{
			PdfDictionary dictionary = PdfObjectFactory.CreateDictionary();
			// Subtype is written before the wrapper is obtained, so the dictionary already names
			// its type when it is wrapped.
			dictionary["Subtype"] = PdfObjectFactory.CreateName(HighlightSubtype);
			HighlightAnnotation annotation = Resources.Get(dictionary, typeof(HighlightAnnotation)) as HighlightAnnotation;
			annotation.Bounds = bounds;
			// A null quadPoints throws here, before the dictionary is registered.
			annotation.QuadPoints = quadPoints;
			PdfObjectFactory.RegisterObject(dictionary);
			return annotation;
		}
	}
}
