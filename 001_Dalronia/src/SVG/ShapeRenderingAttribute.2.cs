/*
 * Maps the shape-rendering keywords to the integer constants 0 to 3 held in NumericValue and
 * prints them back through ToString. Null input resets to auto. An unrecognised keyword is passed
 * with a message to n274A.n1C1C and leaves the stored number unchanged.
 */
using Dalronia.Xml;

namespace Dalronia.SVG
{
	/// <summary>
	/// Enumeration types *_RENDERING in SVG spec.
	/// </summary>

	internal class ShapeRenderingAttribute : XmlEnumAttribute
	{
		public const int Auto = 0;
		public const int OptimizeSpeed = 1;
		public const int CrispEdges = 2;
		public const int GeometricPrecision = 3;

		public ShapeRenderingAttribute(ParseContext context): base(context)
		{
		}

		public ShapeRenderingAttribute(ParseContext context, string value): base(context, value)
		{
		}

		public ShapeRenderingAttribute(ParseContext context, string value, string name): 
			base(context, value, name)
		{
		}

		protected override	void Parse(string value)
		{
			if(value == null)
			{
				SetDefaults();
				return;
			}


			// Matching is exact and case-sensitive, so "CrispEdges" or " auto" fall through to the
			// message.
			switch(value)
			{
				case "auto":
					NumericValue = 0;
					return;
				case "optimizeSpeed":
					NumericValue = 1;
					return;
				case "crispEdges":
					NumericValue = 2;
					return;
				case "geometricPrecision":
					NumericValue = 3;
					return;
			}

			n274A.n1C1C("Unknown shape-rendering value", value);

		}//Parse

		/// <summary>
		/// The default is auto, 0.
		/// </summary>
		protected override	void SetDefaults()
		{
			NumericValue = 0;
		}//SetDefaults

		public override string ToString()
		{
			string s = "";

			s += "\n     shape-rendering  : ";

			// Value is read as an int; a number outside 0 to 3 prints the label with nothing after
			// it.
			switch((int)Value)
			{
				case 0:
					s += "auto";
					break;
				case 1:
					s += "optimizeSpeed";
					break;
				case 2:
					s += "crispEdges";
					break;
				case 3:
					s += "geometricPrecision";
					break;
			}

			return s;
		}	// ToString
	} // ShapeRenderingAttribute
}
