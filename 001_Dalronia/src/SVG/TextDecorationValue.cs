/*
 * Parses a text-decoration keyword into one of five integer codes. A null value takes the default
 * None through InitDefaults. An unrecognized keyword is reported as a warning through the context
 * and leaves enumValue as it was.
 */
using Dalronia.Xml;

namespace Dalronia.SVG
{
	/// <summary>
	/// The text-decoration property: none, underline, overline, line-through or blink. An absent
	/// value is none.
	/// </summary>
	internal class TextDecorationValue : XmlEnumAttribute
	{
		public const int None = 0;
		public const int Underline = 1;
		public const int Overline = 2;
		public const int LineThrough = 3;
		public const int Blink = 4;

		public TextDecorationValue(XmlLoader context): base(context)
		{
		}

		public TextDecorationValue(XmlLoader context, string value): base(context, value)
		{
		}

		public TextDecorationValue(XmlLoader context, string value, string name): 
			base(context, value, name)
		{
		}

		protected override	void Parse(string value)
		{
			if(value == null)
			{
				InitDefaults();
				return;
			}

			// Matching is exact and case-sensitive, so Underline or a keyword with surrounding
			// spaces is reported as unknown.
			switch(value)
			{
				case "none":
					enumValue = None;
					return;
				case "underline":
					enumValue = Underline;
					return;
				case "overline":
					enumValue = Overline;
					return;
				case "line-through":
					enumValue = LineThrough;
					return;
				case "blink":
					enumValue = Blink;
					return;
			}

			context.AddWarning("Unknown text-decoration value", value);
		}

		protected override	void InitDefaults()
		{
			enumValue = None;
		}
	}
}
