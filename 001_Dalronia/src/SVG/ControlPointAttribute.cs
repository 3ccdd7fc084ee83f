using System;
using Dalronia.Xml;

namespace Dalronia.SVG
{
	/// <summary>
	/// Holds four numbers, x1 y1 x2 y2, separated by spaces. Each must lie between 0 and 1
	/// inclusive.
	/// </summary>
	internal class ControlPointAttribute:XmlAttribute
	{
		protected Dalronia.Xml.NumberAttribute X1;
		protected Dalronia.Xml.NumberAttribute Y1;
		protected Dalronia.Xml.NumberAttribute X2;
		protected Dalronia.Xml.NumberAttribute Y2;
		
		public ControlPointAttribute(XmlLoader context):base(context)
		{
		}
		
		public ControlPointAttribute(XmlLoader context, System.String value):base(context, value)
		{
		}
		
		/// <value>  initialize the control points
		/// </value>
		/// <parameter>  the String representation of the control points
		/// </parameter>
		/// <parameter>  could not parse the string to value
		/// </parameter>
		protected override void  Parse(System.String value)
		{
			//first init to default values
			InitDefaults();
			
			// Null or empty input throws after the fields have been reset to defaults.
			if (value != null && value.Length != 0)
			{
				int position = System.Int32.MaxValue;
				System.String[] param = new System.String[4];
				int offset = 0;
				// At most four tokens are read. Text after the fourth, as in "0 0 1 1 5", is
				// ignored rather than rejected.
				while (position != - 1 && offset < 4 && value.Length > 0)
				{
					value = value.Trim();
					// Only spaces separate tokens. The Trim at each step lets a run of spaces act
					// as one separator. Commas stay inside a token.
					position = value.IndexOf(" ");
					if (position == - 1)
					{
						param[offset] = value;
					}
					else
					{
						param[offset] = value.Substring(0, (position) - (0));
						value = value.Remove(0, (position + 1) - (0));
					}
					offset++;
				}
				
				// Fewer than four tokens, as in "0 0 1", throws.
				if (offset != 4)
				{
					throw new XmlNodeException("Bad string for parsing");
				}
				
				X1 = new Dalronia.Xml.NumberAttribute(context, param[0]);
				Y1 = new Dalronia.Xml.NumberAttribute(context, param[1]);
				X2 = new Dalronia.Xml.NumberAttribute(context, param[2]);
				Y2 = new Dalronia.Xml.NumberAttribute(context, param[3]);
				// The fields already hold the parsed values when this range check throws. The
				// bounds are inclusive, so 0 and 1 are accepted.
				if (X1.Value < 0d || X1.Value > 1d || X2.Value < 0d || X2.Value > 1d || Y1.Value < 0d || Y1.Value > 1d || Y2.Value < 0d || Y2.Value > 1d)
				{
					throw new XmlNodeException("The values must all be in the range 0 to 1 in the AKeyTimes");
				}
			}
			else
			{
				throw new XmlNodeException("Bad string for parsing");
			}
		}
		
		
		protected override void  InitDefaults()
		{
			X1 = new Dalronia.Xml.NumberAttribute(context);
			Y1 = new Dalronia.Xml.NumberAttribute(context);
			X2 = new Dalronia.Xml.NumberAttribute(context);
			Y2 = new Dalronia.Xml.NumberAttribute(context);
		}
		
		/// <value>  gets value for <code>x1</code>
		/// </value>
		/// <return>    The value of x1 property.
		/// </return>
		public Dalronia.Xml.NumberAttribute X12()
		{
			return X1;
		}
		
		/// <value>  gets value for <code>y1</code>
		/// </value>
		/// <return>    The value of y1 property.
		/// </return>
		public Dalronia.Xml.NumberAttribute Y12()
		{
			return Y1;
		}
		
		/// <value>  gets value for <code>x2</code>
		/// </value>
		/// <return>    The value of x2 property.
		/// </return>
		public Dalronia.Xml.NumberAttribute X22()
		{
			return X2;
		}
		
		/// <value>  gets value for <code>y2</code>
		/// </value>
		/// <return>    The value of y2 property.
		/// </return>
		public Dalronia.Xml.NumberAttribute Y22()
		{
			return Y2;
		}
		
		public override System.String ToString()
		{
			System.String s = "\n    controlPoint: ";
			s = s + "\n\tx1: " + X1.ToString();
			s = s + "\n\ty1: " + Y1.ToString();
			s = s + "\n\tx2: " + X2.ToString();
			s = s + "\n\ty2: " + Y2.ToString();
			return s;
		}
	}
}
