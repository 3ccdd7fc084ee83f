/*
 * Reads a line thickness either as the keywords thin, medium or thick, stored as unitless 0.5, 1
 * and 1.5, or as any length that DimensionAttribute accepts.
 */
using Dalronia.Xml;

namespace Dalronia.MathML
{
	internal class LineThicknessAttribute : DimensionAttribute
	{
		// unit code of a plain number
		private const int UnitlessCode = 0;

		/// <summary>
		/// Constructor
		/// </summary>
		public LineThicknessAttribute(MathRoot context) : base(context) {}

		/// <summary>
		/// Constructor
		/// </summary>
		public LineThicknessAttribute(MathRoot context, string DefaultValue) : base(context, DefaultValue) {}

		/// <summary>
		/// Parses initial value of the attribute
		/// </summary>
		protected override void Parse(string DefaultValue)
		{
			switch(DefaultValue)
			{
				case  "thin":
					NumericValue = 0.5d;
					UnitCode = UnitlessCode;
					break;
				case  "medium":
					NumericValue = 1;
					UnitCode = UnitlessCode;
					break;
				case  "thick":
					NumericValue = 1.5d;
					UnitCode = UnitlessCode;
					break;
				default:
					// Lengths such as "2px" keep their own unit code and are converted by the base
					// class.
					base.Parse(DefaultValue);
					break;
			}
		}

		/// <summary>
		/// Sets default value for the attribute
		/// </summary>
		protected override void Reset()
		{
			// Gives the same value as "medium".
			NumericValue = 1;
			UnitCode = UnitlessCode;
		}
	}
}
