/*
 * Creates underline text markup annotations: a new dictionary gets the underline subtype, is
 * wrapped through Resources.Get, receives bounds and quad points, and is registered last.
 */
using Dalronia.n0001;

namespace Dalronia.Core
{
	internal class UnderlineAnnotation : TextMarkupAnnotation
	{
		//{{GLOBAL
		public const string UnderlineSubtype = "Underline";
		//}}GLOBAL

		//{{CONSTRUCTORS
		public UnderlineAnnotation(PdfDictionary dictionary):base(dictionary)
		{
		}
		//}}CONSTRUCTORS
		public static UnderlineAnnotation Create(Bounds bounds, PointCollection quadPoints)
		{
			PdfDictionary dictionary = PdfObjectFactory.CreateDictionary();
			dictionary["Subtype"] = PdfObjectFactory.CreateName(UnderlineSubtype);
			UnderlineAnnotation annotation = Resources.Get(dictionary, typeof(UnderlineAnnotation)) as UnderlineAnnotation;
			annotation.Bounds = bounds;
			// The QuadPoints setter reads quadPoints.BaseObject, so a null collection throws here.
			annotation.QuadPoints = quadPoints;
			PdfObjectFactory.RegisterObject(dictionary);
			return annotation;
		}
	}
}
