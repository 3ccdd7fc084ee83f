/*
 * Maps the overflow keywords to four integer codes, with auto as the initial value, and gives a
 * keyword form for debug output.
 */
namespace Dalronia.SVG
{
	using Dalronia.Xml;

	internal class OverflowAttribute : XmlEnumAttribute
	{
		public const int Visible					= 0;
		public const int Hidden				= 1;
		public const int Scroll				= 2;
		public const int Auto			= 3;

		public OverflowAttribute(XmlLoader context) : base(context)
		{
		}

		public OverflowAttribute(XmlLoader context, string value) : base(context, value)
		{
		}

		protected override void Parse(string value)
		{
			// Null restores auto. An unknown keyword, including the empty string, only logs a
			// warning and leaves the previous code in place.
			if (value == null) 
			{
				InitDefaults();
				return;
			}

			switch (value) 
			{
				case "visible": 
					enumValue = Visible;
					break;
				case "hidden":
					enumValue = Hidden;
					break;
				case "scroll":
					enumValue = Scroll;
					break;
				case "auto":
					enumValue = Auto;
					break;
				default:
					context.AddWarning("Unknown overflow value", value);
					break;
			}
		}

		protected override void InitDefaults()
		{
			this.enumValue = Auto; //Because "auto" is the initial value
		}

		public override string ToString()
		{
			System.String result = "";

			result += "\n    overflow : ";
			// A code outside the four constants yields only the label, with no keyword.
			switch(Value)
			{
				case Visible : result += "visible"; break;
				case Hidden : result += "hidden"; break;
				case Scroll : result += "scroll"; break;
				case Auto : result += "auto"; break;
			}

			return result;
		}
	}
}
