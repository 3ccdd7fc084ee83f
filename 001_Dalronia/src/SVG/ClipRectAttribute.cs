/*
 * Parses a clip shape written as rect(top, right, bottom, left) into four AutoLengthAttribute
 * values and prints it back in that form. A comma is appended before splitting so that every
 * field, the last one included, ends at a comma. Input that does not start with rect( after
 * trimming throws XmlNodeException.
 */
using System;
using Dalronia.Xml;

namespace Dalronia.SVG
{
	internal class ClipRectAttribute:XmlAttribute
	{
		private AutoLengthAttribute top;
		private AutoLengthAttribute right;
		private AutoLengthAttribute bottom;
		private AutoLengthAttribute left;

		public ClipRectAttribute(XmlLoader context):base(context)
		{
		}
		
		public ClipRectAttribute(XmlLoader context, System.String value):base(context, value)
		{
		}
		
		/// <value>  initialize the animatedClip
		/// </value>
		/// <parameter>  the String representation of the animatedClip
		/// </parameter>
		/// <parameter>  could not parse the string to value
		/// </parameter>
		protected override void  Parse(System.String value)
		{
			
			value = value.Trim();
			value += ",";
			if (value == null || !value.StartsWith("rect("))
			{
				throw new XmlNodeException("Bad string for parsing");
			}
			else
			{
				// Drops the five characters of "rect(" so that the first field starts the string.
				value = value.Remove(0, 5);
				
				int position = value.IndexOf(",");
				// Takes the text before the comma, and position++ then makes Remove drop the comma
				// as well. For "rect(1,2,3,4)" the first three fields come out as 1, 2 and 3 in
				// turn, and "4)," remains.
				this.top = new AutoLengthAttribute(context, value.Substring(0, (position++) - (0)));
				value = value.Remove(0, position - 0);
				
				position = value.IndexOf(",");
				this.right = new AutoLengthAttribute(context, value.Substring(0, (position++) - (0)));
				value = value.Remove(0, position - 0);
				
				position = value.IndexOf(",");
				this.bottom = new AutoLengthAttribute(context, value.Substring(0, (position++) - (0)));
				value = value.Remove(0, position - 0);
				
				position = value.IndexOf(",");
				// position - 1 also drops the closing parenthesis: in "4)," the comma is at index
				// 2, so the field is "4".
				this.left = new AutoLengthAttribute(context, value.Substring(0, (position - 1) - (0)));
			}
		}
		
		
		/// <summary>
		/// Gives each edge its own AutoLengthAttribute built from the context alone.
		/// </summary>
		protected override void  InitDefaults()
		{
			this.top = new AutoLengthAttribute(context);
			this.right = new AutoLengthAttribute(context);
			this.bottom = new AutoLengthAttribute(context);
			this.left = new AutoLengthAttribute(context);
		}
		
		public AutoLengthAttribute Top()
		{
			return top;
		}
		
		public AutoLengthAttribute Right()
		{
			return right;
		}
		
		public AutoLengthAttribute Bottom()
		{
			return bottom;
		}

		public AutoLengthAttribute Left()
		{
			return left;
		}

		public override System.String ToString()
		{
			return "rect(" + top.ToString() + " , " + right.ToString() + " , " + bottom.ToString() + " , " + left.ToString() + ")";
		}
	}
}
