using System;
using Dalronia.Xml;
using Dalronia.SVG;

namespace Dalronia.SVG
{

	/// <summary>
	/// Represents a clip rectangle with four values separated by commas
	/// like: rect(top, right, bottom, left)
	/// </summary>
	internal class ClipRectAttribute : XmlAttribute
	{
		/// <summary>
		/// Represents the first (top) value
		/// </summary>
		private AutoLengthAttribute top;
		/// <summary>
		/// Represents the second (right) value
		/// </summary>
		private AutoLengthAttribute right;
		/// <summary>
		/// Represents the third (bottom) value
		/// </summary>
		private AutoLengthAttribute bottom;
		/// <summary>
		/// Represents the fourth (left) value
		/// </summary>
		private AutoLengthAttribute left;
		
		public ClipRectAttribute(ParseContext context) : base(context)
        {
		}
        
		public ClipRectAttribute(ParseContext context, string text) : base(context, text)
        {
		}
        
		/// <summary>
		/// Realize parsing string
		/// </summary>
		protected override void Parse(string text)
        {
			//to resolve the problem if(index!=-1) - if no ','
			text = text.Trim();
			// The appended comma gives the fourth value a terminator, so all four IndexOf calls
			// find one.
			text += ",";
			if(text == null || !text.StartsWith("rect(")) throw new AttributeParseException("Bad string for parsing");
			// Five characters are "rect(". The closing ")" stays in the text until the fourth
			// value.
			text = text.Remove(0, 5);

			// Each step takes the text up to the next comma, then removes it together with the
			// comma. For example, "rect(1,2,3,4)" gives "1", "2", "3" and then "4)".
			int index = text.IndexOf(",");
			//first item
			top = new AutoLengthAttribute(n274A, text.Substring(0, index++));
			text = text.Remove(0, index);

			index = text.IndexOf(",");
			//second item
			right = new AutoLengthAttribute(n274A, text.Substring(0, index++));
			text = text.Remove(0, index);

			index = text.IndexOf(",");
			//third item
			bottom = new AutoLengthAttribute(n274A, text.Substring(0, index++));
			text = text.Remove(0, index);

			index = text.IndexOf(",");
			//fourth item
			left = new AutoLengthAttribute(n274A, text.Substring(0, index - 1));

		} //Parse
        
		/// <summary>
		/// Method initializes inner variables of class with the default values
		/// </summary>
		protected override void SetDefaults()
        {
			top = new AutoLengthAttribute(n274A);
			right = new AutoLengthAttribute(n274A);
			bottom = new AutoLengthAttribute(n274A);
			left = new AutoLengthAttribute(n274A);
		} // SetDefaults()

		/// <summary>
		/// Returns first value
		/// </summary>
		public AutoLengthAttribute GetTop()
        {
			return top;
		}

		/// <summary>
		/// Returns second value
		/// </summary>
		public AutoLengthAttribute GetRight()
        {
			return right;
		}

		/// <summary>
		/// Returns third value
		/// </summary>
		public AutoLengthAttribute GetBottom()
        {
			return bottom;
		}

		/// <summary>
		///  Returns fourth value
		/// </summary>
		public AutoLengthAttribute GetLeft()
        {
			return left;
		}

		public override string ToString()
        {
			return "rect(" + top.ToString() + " , " + right.ToString()
				+ " , " + bottom.ToString() + " , " + left.ToString() + ")";
		} //ToString
	} //class ClipRectAttribute
}
