/*
 * Creates strikeout text markup annotations: a new dictionary gets the strikeout subtype, is
 * wrapped through Resources.Get, receives bounds and quad points, and is registered last.
 */
using Dalronia.n0001;

namespace Dalronia.Core
{
	internal class StrikeOutAnnotation : TextMarkupAnnotation
	{
		//{{GLOBAL
		public const string StrikeOutSubtype = "StrikeOut";
		//}}GLOBAL

		//{{CONSTRUCTORS
		public StrikeOutAnnotation(PdfDictionary dictionary):base(dictionary)
		{
		}
		//}}CONSTRUCTORS
		public static StrikeOutAnnotation Create(Bounds bounds, PointCollection quadPoints)
		{
			PdfDictionary dictionary = PdfObjectFactory.CreateDictionary();
			dictionary["Subtype"] = PdfObjectFactory.CreateName(StrikeOutSubtype);
			StrikeOutAnnotation annotation = Resources.Get(dictionary, typeof(StrikeOutAnnotation)) as StrikeOutAnnotation;
			annotation.Bounds = bounds;
			// The QuadPoints setter reads quadPoints.BaseObject, so a null collection throws here.
			annotation.QuadPoints = quadPoints;
			PdfObjectFactory.RegisterObject(dictionary);
			return annotation;
		}
	}
}
