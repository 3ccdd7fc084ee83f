/*
 * Maps the nine pointer-events keywords to integer codes 0 to 8, defaulting to visiblePainted, and
 * turns the current code back into its keyword for debug output.
 */
namespace Dalronia.SVG
{
	using System;
	using Dalronia.Xml;

	internal class PointerEventsAttribute : XmlEnumAttribute
	{
		/// <summary>
		/// The codes follow the keyword order of the switches in Parse and ToString; both switches
		/// must be updated together when a value is added.
		/// </summary>
		public const int VisiblePainted = 0;
		public const int VisibleFill = 1;
		public const int VisibleStroke = 2;
		public const int Visible	 = 3;
		public const int Painted = 4;
		public const int Fill = 5;
		public const int Stroke = 6;
		public const int All = 7;
		public const int None = 8;

		public PointerEventsAttribute(XmlLoader context) : base(context)
		{
		}

		public PointerEventsAttribute(XmlLoader context, string value) : base(context, value)
		{
		}

		public PointerEventsAttribute(XmlLoader context, string value, string name) : base(context, value, name)
		{
		}

		protected override void Parse(string value)
		{
			// Null restores visiblePainted. Matching is exact and case-sensitive, so
			// "VisiblePainted" or " fill" logs a warning and keeps the earlier code.
			if (value == null)
			{
				InitDefaults();
				return;
			}

			switch (value) 
			{
				case "visiblePainted": 
					this.enumValue = VisiblePainted;
					break;
				case "visibleFill":
					this.enumValue = VisibleFill;
					break;
				case "visibleStroke":
					this.enumValue = VisibleStroke;
					break;
				case "visible":
					this.enumValue = Visible;
					break;
				case "painted":
					this.enumValue = Painted;
					break;
				case "fill":
					this.enumValue = Fill;
					break;
				case "stroke":
					this.enumValue = Stroke;
					break;
				case "all":
					this.enumValue = All;
					break;
				case "none":
					this.enumValue = None;
					break;
				default:
					context.AddWarning("Unknown pointer-events value", value);
					break;
			}
		}

		protected override void InitDefaults()
		{
			this.enumValue = VisiblePainted;
		}

		public override string ToString()
		{
			System.String result = "";

			// Starts with a newline and indentation, so concatenated ToString results list one
			// attribute per line.
			result += "\n     pointer-events  : ";
			switch(Value)
			{
				case VisiblePainted : result += "visiblePainted"; break;
				case VisibleFill : result += "visibleFill"; break;
				case VisibleStroke : result += "visibleStroke"; break;
				case Visible: result += "visible"; break;
				case Painted : result += "painted"; break;
				case Fill : result += "fill"; break;
				case Stroke : result += "stroke"; break;
				case All : result += "all"; break;
				// A code outside 0..8 yields only the label.
				case None : result += "none"; break;
			}

			return result;
		}
	}
}
