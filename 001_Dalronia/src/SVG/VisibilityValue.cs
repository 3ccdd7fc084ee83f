/*
 * Parses a visibility keyword into one of three integer codes. Null gives Visible, and an unknown
 * keyword adds a warning while enumValue keeps its previous value.
 */
using Dalronia.Xml;

namespace Dalronia.SVG
{
	/// <summary>
	/// The visibility property: visible, hidden or collapse. An absent value is visible.
	/// </summary>
	internal class VisibilityValue : XmlEnumAttribute
	{
		public const int Visible = 0;
		public const int Hidden = 1;
		public const int Collapse = 2;

		public VisibilityValue(XmlLoader context): base(context)
		{
		}

		public VisibilityValue(XmlLoader context, string value): base(context, value)
		{
		}

		public VisibilityValue(XmlLoader context, string value, string name): 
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

			// Matching is exact, so a different case or surrounding spaces make a keyword unknown.
			switch(value)
			{
				case "visible":
					enumValue = Visible;
					return;
				case "hidden":
					enumValue = Hidden;
					return;
				case "collapse":
					enumValue = Collapse;
					return;
			}

			context.AddWarning("Unknown visibility value", value);
		}

		protected override	void InitDefaults()
		{
			enumValue = Visible;
		}
	}
}
