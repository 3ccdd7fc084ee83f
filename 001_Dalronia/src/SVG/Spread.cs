/*
 * Maps the gradient spread keywords pad, reflect and repeat to codes 0 to 2, defaulting to pad.
 */
namespace Dalronia.SVG
{
	using Dalronia.Xml;

	internal class Spread : XmlEnumAttribute
	{
		public const int Pad			= 0;
		public const int Reflect	= 1;
		public const int Repeat		= 2;
 
		public Spread(XmlLoader context) : base(context)
		{
		}

		public Spread(XmlLoader context, string value) : base(context, value)
		{
		}

		protected override void Parse(string value)
		{
			// Null restores pad. Unknown or empty text logs a warning and leaves the earlier code.
			if (value == null) 
			{
				InitDefaults();
				return;
			}

			switch (value) 
			{
				case "pad": 
					this.enumValue = Pad;
					break;
				case "reflect":
					this.enumValue = Reflect;
					break;
				case "repeat":
					this.enumValue = Repeat;
					break;
				default:
					context.AddWarning("Unknown spreadMethod value", value);
					break;
			}
		}

		protected override void InitDefaults()
		{
			this.enumValue = Pad;
		}

		public override string ToString()
		{
			System.String result = "";

			// Starts with a newline and indentation; a code outside 0..2 yields only the label.
			result += "\n    spreadMethod : ";
			switch(Value)
			{
				case Pad : result += "pad"; break;
				case Reflect : result += "reflect"; break;
				case Repeat : result += "repeat"; break;
			}

			return result;
		}

	}
}
