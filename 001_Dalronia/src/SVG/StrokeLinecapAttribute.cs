/*
 * Maps the stroke-linecap keywords to integer codes and to a matching GDI+ LineCap, exposed as
 * CapStyle. Butt, the default, maps to NoAnchor.
 */
namespace Dalronia.SVG
{
	using System;
	using System.Drawing.Drawing2D;
	using Dalronia.Xml;

	internal class StrokeLinecapAttribute : XmlEnumAttribute
	{
		public const int Butt		= 0;
		public const int Round		= 1;
		public const int Square	 	= 2;

		/// <summary>
		/// Set together with enumValue in Parse and InitDefaults, so CapStyle and Value agree.
		/// </summary>
		private LineCap lineCap;

		public StrokeLinecapAttribute(XmlLoader context) : base(context)
		{
		}

		public StrokeLinecapAttribute(XmlLoader context, string value) : base(context, value)
		{
		}

		public StrokeLinecapAttribute(XmlLoader context, string value, string name) : base(context, value, name)
		{
		}

		protected override void Parse(string value)
		{
			// Null restores butt. Unknown or empty text logs a warning and leaves both the code
			// and the cap unchanged.
			if (value == null) 
			{
				InitDefaults();
				return;
			}

			switch (value) 
			{
				case "butt": 
					this.enumValue = Butt;
					this.lineCap = System.Drawing.Drawing2D.LineCap.NoAnchor;
					break;
				case "round":
					this.enumValue = Round;
					this.lineCap = System.Drawing.Drawing2D.LineCap.Round;
					break;
				case "square":
					this.enumValue = Square;
					this.lineCap = System.Drawing.Drawing2D.LineCap.Square;
					break;
				default:
					context.AddWarning("Unknown stroke-linecap value", value);
					break;
			}
		}

		public LineCap CapStyle
		{
			get {return this.lineCap;}
		}
		protected override void InitDefaults()
		{
			this.lineCap = System.Drawing.Drawing2D.LineCap.NoAnchor;
			this.enumValue = Butt;
		}

		public override string ToString()
		{
			System.String result = "";

			// Starts with a newline and indentation; a code outside 0..2 yields only the label.
			result += "\n    stroke-linecap : ";
			switch(Value)
			{
				case Butt : result += "butt"; break;
				case Round : result += "round"; break;
				case Square : result += "square"; break;
			}

			return result;
		}
	}
}
