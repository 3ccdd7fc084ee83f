using System.Xml.Serialization;

namespace Dalronia.MathML
{
	internal class LineThicknessValue:Dalronia.Xml.MeasureAttribute
	{
		public LineThicknessValue(MathMlParser context):base(context)
		{
		}

		public LineThicknessValue(MathMlParser context,string value):base(context,value)
		{
		}

		protected override void Parse(string value)
		{
			// Keywords thin, medium and thick give 0.5, 1.0 and 1.5 with unit code 0. Anything
			// else goes to the base measure parser, and the default equals medium.
			switch(value)
			{
				case "thin":
					measure=0.5;
					unit=0;
					return ;

				case "medium":
					measure=1.0;
					unit=0;
					return ;
                
				case "thick":
					measure=1.5;
					unit=0;
					return ;
			}

			base.Parse(value);
		}

		protected override void SetDefault()
		{
			measure=1.0;
			unit=0;
		}

	}
}
