using System;
using Dalronia.Xml;
using Dalronia.SVG;

namespace Dalronia.SVG
{
	/// <summary>
	/// Means that attribute & property contains 4 float points.
	/// You can use 4 methods GetX1, GetY1, GetX2, GetY2 to get value.
	/// But modifying of values is forbidden.
	/// (all float points must be in the range [0..1]) else generate exception
	/// </summary> 
	internal class ControlPointAttribute : XmlAttribute
	{
		#region private fields
		protected n2CFEAttribute x1;
		protected n2CFEAttribute y1;
		protected n2CFEAttribute x2;
		protected n2CFEAttribute y2;
		#endregion

		#region constructors
        
		public ControlPointAttribute(ParseContext context) : base(context)
        {
		}
        
		public ControlPointAttribute(ParseContext context, string text) : base(context, text)
        {
		}

		#endregion

		#region public methods

		protected override void Parse(string text)
        {
			SetDefaults();//init fields
			
			if (text == null || text.Length == 0) throw new AttributeParseException("Bad string for parsing");

			// Exactly four space-separated values are required. Any text after the fourth value is
			// ignored.
			string[] attrDef = new string[4]; // 4 elements!
			int index = 0;
			int j = 0;
			for(; ((index != -1) && (j <4) && (text.Length > 0)); j++)
			{
				text = text.Trim();
				index = text.IndexOf(" ");
				if (index == -1) attrDef[j] = text;
				else 
				{
					attrDef[j] = text.Substring(0, index);
					text = text.Remove(0, index + 1);		
				}
			} // for(;;) 	
			// If the loop stops after fewer than four tokens, j is below 4 and the text is
			// rejected.
			if (j!=4) throw new AttributeParseException("Bad string for parsing");
			x1 = new n2CFEAttribute (n274A, attrDef[0]);
			y1 = new n2CFEAttribute (n274A, attrDef[1]);
			x2 = new n2CFEAttribute (n274A, attrDef[2]);
			y2 = new n2CFEAttribute (n274A, attrDef[3]);
			// The range is checked only after all four values are built, so a failure still leaves
			// the fields replaced.
			if (x1.Value < 0 || x1.Value > 1 ||
			    x2.Value < 0 || x2.Value > 1 ||
			    y1.Value < 0 || y1.Value > 1 ||
			    y2.Value < 0 || y2.Value > 1 )
				throw new AttributeParseException("The values must all be in the range 0 to 1 in the AKeyTimes");
		} // Parse
			
		/// <summary>
		/// Method initializes inner variables of class
		/// </summary>
		protected override void SetDefaults()
        {
			x1 = new n2CFEAttribute(n274A); 
			y1 = new n2CFEAttribute(n274A); 
			x2 = new n2CFEAttribute(n274A); 
			y2 = new n2CFEAttribute(n274A); 
		}
		
		/// <summary>
		/// Returns x1 corners
		/// </summary>
		public n2CFEAttribute GetX1()
		{
			return x1;
		}
		
		/// <summary>
		/// Returns y1 corners
		/// </summary>
		public n2CFEAttribute GetY1()
		{
			return y1;
		}

		/// <summary>
		/// Returns x2 corners
		/// </summary>
		public n2CFEAttribute GetX2()
		{
			return x2;
		} // GetX2
		
		/// <summary>
		/// Returns y2 corners
		/// </summary>
		public n2CFEAttribute GetY2()
		{
			return y2;
		}
		#endregion
		#region overriden methods

		public override string ToString()
		{
			string str = "\n    controlPoint: ";			
			str += "\n\tx1: " + x1.ToString();
			str += "\n\ty1: " + y1.ToString();
			str += "\n\tx2: " + x2.ToString();
			str += "\n\ty2: " + y2.ToString();
			return str;
		}
		#endregion

	} //class ControlPointAttribute
}
