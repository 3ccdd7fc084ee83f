/*
 * Maps text-rendering keywords to the constants Auto through GeometricPrecision, 0 to 3, in
 * enumValue and prints them back. Null resets to auto. An unknown keyword adds a context warning
 * and leaves enumValue as it was.
 */
using Dalronia.Xml;

namespace Dalronia.SVG
{
	/// <summary>
	/// Enumeration types *_RENDERING in SVG spec.
	/// </summary>

	internal class TextRenderingAttribute : XmlEnumAttribute
	{
		public const int Auto = 0;
		public const int OptimizeSpeed = 1;
		public const int OptimizeLegibility = 2;
		public const int GeometricPrecision = 3;

		public TextRenderingAttribute(XmlLoader context): base(context)
		{
		}

		public TextRenderingAttribute(XmlLoader context, string value): base(context, value)
		{
		}

		public TextRenderingAttribute(XmlLoader context, string value, string name): 
			base(context, value, name)
		{
		}

		protected override	void Parse(string value)
		{
			if(value == null)
			{
				InitDefaults();
				return;
			}

			// Matching is exact and case-sensitive, and the literals 0 to 3 equal the public
			// constants, so the two must change together.
			switch(value)
			{
				case "auto":
					enumValue = 0;
					return;
				case "optimizeSpeed":
					enumValue = 1;
					return;
				case "optimizeLegibility":
					enumValue = 2;
					return;
				case "geometricPrecision":
					enumValue = 3;
					return;
			}

			context.AddWarning("Unknown text-rendering value", value);

		}//Parse

		protected override	void InitDefaults()
		{
			enumValue = Auto;
		}//SetDefaults

		public override string ToString()
		{
			string s = "";

			s += "\n     text-rendering  : ";

			// A number outside 0 to 3 prints only the label.
			switch((int)Value)
			{
				case 0:
					s += "auto";
					break;
				case 1:
					s += "optimizeSpeed";
					break;
				case 2:
					s += "optimizeLegibility";
					break;
				case 3:
					s += "geometricPrecision";
					break;
			}

			return s;
		}
	} // TextRenderingAttribute
}
