/*
 * Maps stroke-linecap keywords to the Butt, Round and Square constants in NumericValue and to a
 * matching System.Drawing.Drawing2D.LineCap. Null resets to butt. An unknown keyword goes with a
 * message to n274A.n1C1C and leaves both values unchanged.
 */
using Dalronia.Xml;
using System.Drawing.Drawing2D;

namespace Dalronia.SVG
{
	internal class StrokeLineCapAttribute : XmlEnumAttribute
	{
		public const int Butt = 0;
		public const int Round = 1;
		public const int Square = 2;

		private	LineCap lineCap;
		
		public StrokeLineCapAttribute(ParseContext context): base(context)
		{
		}

		public StrokeLineCapAttribute(ParseContext context, string value): base(context, value)
		{
		}

		public StrokeLineCapAttribute(ParseContext context, string value, string name): 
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

			switch(value)
			{
				case "butt":
					NumericValue = 0;
					// butt maps to LineCap.NoAnchor both here and in SetDefaults, so a parsed butt
					// and the default agree.
					lineCap = System.Drawing.Drawing2D.LineCap.NoAnchor;
					return;
				case "round":
					NumericValue = 1;
					lineCap = System.Drawing.Drawing2D.LineCap.Round;
					return;
				case "square":
					NumericValue = 2;
					lineCap = System.Drawing.Drawing2D.LineCap.Square;
					return;
			}
			n274A.n1C1C("Unknown stroke-linecap value", value);

		}//Parse

		public LineCap LineCap
		{
			get{return lineCap;}
		}

		/// <summary>
		/// The default is butt, with NumericValue at 0 and lineCap at NoAnchor.
		/// </summary>
		protected override	void SetDefaults()
		{
			lineCap = System.Drawing.Drawing2D.LineCap.NoAnchor;
			NumericValue = Butt;
		}//SetDefaults


		public override string ToString()
		{
			string s = "";

			s += "\n    stroke-linecap : ";

			// The text comes from Value, not from lineCap, and a number outside 0 to 2 prints only
			// the label.
			switch((int)Value)
			{
				case 0:
					s += "butt";
					break;
				case 1:
					s += "round";
					break;
				case 2:
					s += "square";
					break;
			}

			return s;
		}	// ToString

	} // StrokeLineCapAttribute
}
