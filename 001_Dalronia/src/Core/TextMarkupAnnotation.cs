/*
 * Base class for text markup annotations; it adds a QuadPoints property that reads and writes the
 * dictionary entry under that key.
 */
namespace Dalronia.Core
{
	internal class TextMarkupAnnotation : MarkupAnnotation
	{
		//{{CLASSATTRIBUTES
		public override string Subtype { get { return base.Subtype; } }
		//}}CLASSATTRIBUTES

		//{{CONSTRUCTORS
		public TextMarkupAnnotation(PdfDictionary dictionary): base(dictionary)
		{
		}
		//}}CONSTRUCTORS
		/// <summary>
		/// Quad points of annotation
		/// </summary>
		public PointCollection QuadPoints
		{
			get
			{
				// Only a dictionary under QuadPoints is wrapped; any other object, or no entry,
				// gives null.
				PdfDictionary baseObject = Dictionary["QuadPoints"] as PdfDictionary;
				if(baseObject == null)
					return null;
				return Resources.Get(baseObject, typeof(PointCollection)) as PointCollection;
			}
			set
			{
				// Dereferences value, so assigning null throws.
				Dictionary["QuadPoints"] = value.BaseObject;
			}
		}
	}
}
