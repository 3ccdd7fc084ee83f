/*
 * Wraps a free text annotation dictionary and reads and writes its DA, Q and DS entries. The
 * Create overloads build and register a new dictionary with the free text subtype, set its bounds
 * and optionally its default appearance.
 */
using Dalronia.n0001;

namespace Dalronia.Core
{
	internal class FreeTextAnnotation : MarkupAnnotation
	{
		//{{GLOBAL
		/// <summary>
		/// Annotation type name
		/// </summary>
		public const string FreeTextSubtype = "FreeText";
		//}}GLOBAL

		//{{CONSTRUCTORS
		public FreeTextAnnotation(PdfDictionary dictionary): base(dictionary)
		{
		}
		//}}CONSTRUCTORS
		/// <summary>
		/// Creates Free text Annotation
		/// </summary>
		/// <param name="bounds">Rectangle of annotation</param>
		public static FreeTextAnnotation Create(Bounds bounds)
		{
			PdfDictionary dictionary = PdfObjectFactory.CreateDictionary();
			dictionary["Subtype"] = PdfObjectFactory.CreateName(FreeTextSubtype);
			FreeTextAnnotation annotation = Resources.Get(dictionary, typeof(FreeTextAnnotation)) as FreeTextAnnotation;
			annotation.Bounds = bounds;
			PdfObjectFactory.RegisterObject(dictionary);
			return annotation;
		}

		/// <summary>
		/// Creates Free text Annotation
		/// </summary>
		/// <param name="bounds">Rectangle of annotation</param>
		/// <param name="defaultAppearance">Default Appearance</param>
		public static FreeTextAnnotation Create(Bounds bounds, string defaultAppearance)
		{
			FreeTextAnnotation annotation = Create(bounds);
			// The default appearance is set after the shorter overload has already registered the
			// dictionary.
			annotation.DefaultAppearance = defaultAppearance;
			return annotation;
		}

		/// <summary>
		/// Default Appearance 
		/// </summary>
		public string DefaultAppearance
		{
			get
			{
				PdfString baseObject = Dictionary["DA"] as PdfString;
				// Returns null when DA is missing or is not a string.
				if(baseObject == null)
					return null;
				return baseObject.Value;
			}
			set
			{
				Dictionary["DA"] = PdfObjectFactory.CreateString(value);
			}
		}

		public HorizontalAlign Quadding
		{
			get
			{
				PdfInteger baseObject = Dictionary["Q"] as PdfInteger;
				// A missing Q means Left. A stored integer is cast without a check, so a number
				// outside the enum gives an unnamed HorizontalAlign value.
				if(baseObject == null)
					return HorizontalAlign.Left;
				return (HorizontalAlign)baseObject.IntValue;
			}
			set
			{
				// Stored as the enum's underlying integer, the same form the getter casts back.
				Dictionary["Q"] = PdfObjectFactory.CreateInteger((int)value);
			}
		}

		public string DefaultStyle
		{
			get
			{
				PdfString baseObject = Dictionary["DS"] as PdfString;
				// As with DA, a missing DS or one that is not a string reads as null.
				if(baseObject == null)
					return null;
				return baseObject.Value;
			}
			set
			{
				Dictionary["DS"] = PdfObjectFactory.CreateString(value);
			}
		}
	}
}
