/*
 * Maps stroke-linejoin keywords to the Miter, Round and Bevel constants and to the
 * System.Drawing.Drawing2D.LineJoin member of the same name, keeping both in step. Null resets to
 * miter. An unrecognised keyword is passed with a message to n274A.n1C1C, and neither value
 * changes.
 */
using Dalronia.Xml;
using System.Drawing.Drawing2D;

namespace Dalronia.SVG
{
	internal class StrokeLineJoinAttribute : XmlEnumAttribute
	{
		public const int Miter = 0;
		public const int Round = 1;
		public const int Bevel = 2;
	
		private LineJoin lineJoin;

		public StrokeLineJoinAttribute(ParseContext context): base(context)
		{
		}

		public StrokeLineJoinAttribute(ParseContext context, string value): base(context, value)
		{
		}

		public StrokeLineJoinAttribute(ParseContext context, string value, string name): 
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

			// The match is case-sensitive, so "Round" counts as unknown.
			switch(value)
			{
				case "miter":
					NumericValue = Miter;
					lineJoin = System.Drawing.Drawing2D.LineJoin.Miter;
					return;
				case "round":
					NumericValue = Round;
					lineJoin = System.Drawing.Drawing2D.LineJoin.Round;
					return;
				case "bevel":
					NumericValue = Bevel;
					lineJoin = System.Drawing.Drawing2D.LineJoin.Bevel;
					return;
			}

			n274A.n1C1C("Unknown stroke-linejoin value", value);

		}//Parse

		public LineJoin LineJoin
		{
			get{return lineJoin;}
		}

		/// <summary>
		/// Miter is the default for both the number and the LineJoin.
		/// </summary>
		protected override	void SetDefaults()
		{
			lineJoin = System.Drawing.Drawing2D.LineJoin.Miter;
			NumericValue = Miter;	
		}//SetDefaults

		public override string ToString()
		{
			string s = "";

			s += "\n    stroke-linejoin : ";

			// The text comes from Value, so it follows NumericValue rather than lineJoin.
			switch((int)Value)
			{
				case 0:
					s += "miter";
					break;
				case 1:
					s += "round";
					break;
				case 2:
					s += "bevel";
					break;
			}

			return s;
		}	// ToString		
	} // StrokeLineJoinAttribute
}
