/*
 * Maps the text-anchor keywords start, middle and end to codes 0 to 2. An empty own value is
 * looked up in the presentation attributes and then falls back to start.
 */
namespace Dalronia.SVG
{
	using System;
	using Dalronia.Xml;

	internal class TextAnchorAttribute : XmlEnumAttribute
	{
		public const int Start		= 0;
		public const int Middle		= 1;
		public const int End		= 2;

		private bool isFromStyle;
		public TextAnchorAttribute(SvgElement element) : base(element)
		{
		}
		public TextAnchorAttribute(SvgElement element, string value) : base(element, value)
		{
		}
		public TextAnchorAttribute(SvgElement element, string value, string name) : base(element, value, name)
		{
		}
		protected override void Parse(string value)
		{
			PresentationAttributeParser parent;

			if (value == null || value.Length == 0)
			{
				// The lookup happens only for a named attribute. IsFromStyle is set even when the
				// lookup returns nothing and start is used.
				if (attributeName	 != null)
				{
					parent = (context as SvgElement).GetResult();
					value     = parent.Get("text-anchor");
					isFromStyle		  = true;
				}
			}
			if (value == null || value.Length == 0)
				value = "start";

			switch (value) 
			{
				case "start": 
					this.enumValue = Start;
					break;
				case "middle":
					this.enumValue = Middle;
					break;
				case "end":
					this.enumValue = End;
					break;
				// Unknown text logs a warning and keeps the earlier code.
				default:
					context.AddWarning("Unknown text-anchor value", value);
					break;
			}
		}

		protected override void InitDefaults()
		{
			this.enumValue = Start;
			isFromStyle		   = false;
		}
		public bool IsFromStyle
		{
			get {return isFromStyle;}
		}
		public override string ToString()
		{
			System.String result = "";

			// Starts with a newline and indentation; a code outside 0..2 yields only the label.
			result += "\n    text-anchor : ";
			switch(Value)
			{
				case Start : result += "start"; break;
				case Middle : result += "middle"; break;
				case End : result += "end"; break;
			}

			return result;
		}
	}
}
