/*
 * Maps the stroke-linejoin keywords to integer codes and to the GDI+ LineJoin of the same name,
 * exposed as JoinStyle, with miter as the default.
 */
namespace Dalronia.SVG
{
	using System;
	using System.Drawing.Drawing2D;
	using Dalronia.Xml;

	internal class StrokeLinejoinAttribute : XmlEnumAttribute
	{
		public const int Miter			= 0;
		public const int Round		= 1;
		public const int Bevel			= 2;

		/// <summary>
		/// Set together with enumValue in Parse and InitDefaults, so JoinStyle and Value agree.
		/// </summary>
		private LineJoin lineJoin;

		public StrokeLinejoinAttribute(XmlLoader context) : base(context)
		{
		}

		public StrokeLinejoinAttribute(XmlLoader context, string value) : base(context, value)
		{
		}

		public StrokeLinejoinAttribute(XmlLoader context, string value, string name) : base(context, value, name)
		{
		}

		protected override void Parse(string value)
		{
			// Null restores miter. Unknown or empty text logs a warning and leaves both the code
			// and the join unchanged.
			if (value == null) 
			{
				InitDefaults();
				return;
			}

			switch (value) 
			{
				case "miter": 
					this.enumValue = Miter;
					this.lineJoin = System.Drawing.Drawing2D.LineJoin.Miter;
					break;
				case "round":
					this.enumValue = Round;
					this.lineJoin = System.Drawing.Drawing2D.LineJoin.Round;
					break;
				case "bevel":
					this.enumValue = Bevel;
					this.lineJoin = System.Drawing.Drawing2D.LineJoin.Bevel;
					break;
				default:
					context.AddWarning("Unknown stroke-linejoin value", value);
					break;
			}
		}

		public LineJoin JoinStyle {get{return this.lineJoin;}}
		protected override void InitDefaults()
		{
			this.lineJoin = System.Drawing.Drawing2D.LineJoin.Miter;
			this.enumValue = Miter;
		}

		public override string ToString()
		{
			System.String result = "";

			// Starts with a newline and indentation; a code outside 0..2 yields only the label.
			result += "\n    stroke-linejoin : ";
			switch(Value)
			{
				case Miter : result += "miter"; break;
				case Round : result += "round"; break;
				case Bevel : result += "bevel"; break;
			}

			return result;
		}
	}
}
