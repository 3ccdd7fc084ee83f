/*
 * Gradient stop color that resolves currentColor and inherit through the presentation attributes
 * before color parsing. Black is both the fallback and the default.
 */
namespace Dalronia.SVG
{
using ColorAttribute = Dalronia.Xml.XmlColorAttribute;
	using System;
	using Dalronia.Xml;

	internal class StopColorAttribute : ColorAttribute, IComparable
	{
		private bool isCurrentColor;
		public StopColorAttribute(XmlLoader context) : base(context)
		{
		}

		public StopColorAttribute(XmlLoader context, string value) : base(context, value)
		{
		}

		protected override void Parse(string value)
		{
			if (value == null || value.Length == 0)
			{
				InitDefaults();
				return;
			}

			if (value.Trim() == "currentColor")
			{
				PresentationAttributeParser parser = (context as SvgElement).GetResult();
				value = parser.Get("color");
				if (value == null || value.Length == 0)
					value = "black";
			}

			// Runs after the currentColor step, so a "color" value of "inherit" is resolved again
			// through "stop-color".
			if (value.Trim() == "inherit")
			{
				PresentationAttributeParser parser = (context as SvgElement).GetResult();
				value = parser.Get("stop-color");
				if (value == null || value.Length == 0)
					value = "black";
			}

			// True only when a looked-up value is itself exactly "currentColor"; the color
			// channels are then not parsed.
			this.isCurrentColor   = value.Equals("currentColor");
			if (this.isCurrentColor)
				return;

			base.Parse(value);
		}

		public bool IsCurrentColor {get{return isCurrentColor;}}
		
		protected override void InitDefaults()
		{
			this.isCurrentColor = false;
			this.RedValue = 0;
			this.GreenValue = 0;
			this.BlueValue = 0;
		}

		public override string ToString()
		{
			if (this.isCurrentColor)
				return "currentColor";

			return base.ToString();
		}
		/// <summary>
		/// Every comparison reports equal.
		/// </summary>
		public int CompareTo(object obj)
		{
			return 0;
		}

	}
}
