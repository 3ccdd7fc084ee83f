/*
 * Reads a line thickness either as one of the words "thin", "medium" or "thick", stored as 0.5,
 * 1.0 and 1.5 with unit code 0, or as any length the base parser accepts; the default equals
 * "medium".
 */
using System.Xml.Serialization;

namespace Dalronia.MathML
{
	internal class LineThicknessValue:Dalronia.Xml.LengthAttribute
	{
		public LineThicknessValue(MathMlParser context):base(context)
		{
		}

		public LineThicknessValue(MathMlParser context,string value):base(context,value)
		{
		}

		protected override void Parse(string value)
		{
			switch(value)
			{
				case "thin":
					NumericValue=0.5;
					Unit=0;
					return ;

				case "medium":
					NumericValue=1.0;
					Unit=0;
					return ;
                
				case "thick":
					NumericValue=1.5;
					Unit=0;
					return ;
			}

			base.Parse(value);
		}

		protected override void InitDefaults()
		{
			NumericValue=1.0;
			Unit=0;
		}

	}
}
