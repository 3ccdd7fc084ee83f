/*
 * Maps the five rendering-intent keywords to integer codes, defaulting to auto, and turns the code
 * back into its keyword.
 */
namespace Dalronia.SVG
{
	using System;
	using Dalronia.Xml;

	internal class RenderingIntentAttribute : XmlEnumAttribute
	{
		public const int Auto				= 0;
		public const int Perceptual				= 1;
		public const int RelativeColorimetric				= 2;
		public const int Saturation			= 3;
		public const int AbsoluteColorimetric		= 4;


		public RenderingIntentAttribute(XmlLoader context) : base(context)
		{
		}

		public RenderingIntentAttribute(XmlLoader context, string value) : base(context, value)
		{
		}

		protected override void Parse(string value)
		{
			// Null restores auto. Unknown or empty text logs a warning and keeps the earlier code.
			if (value == null) 
			{
				InitDefaults();
				return;
			}

			switch (value) 
			{
				case "auto": 
					this.enumValue = Auto;
					break;
				case "perceptual":
					this.enumValue = Perceptual;
					break;
				// The keywords are hyphenated, unlike the constant names, and must match exactly,
				// including case.
				case "relative-colorimetric":
					this.enumValue = RelativeColorimetric;
					break;
				case "saturation":
					this.enumValue = Saturation;
					break;
				case "absolute-colorimetric":
					this.enumValue = AbsoluteColorimetric;
					break;
				default:
					context.AddWarning("Unknown rendering-intent value", value);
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

			// Begins with a newline and indentation; a code outside 0..4 yields only the label.
			result += "\n    rendering-intent : ";
			switch(Value)
			{
				case Auto : result += "auto"; break;
				case Perceptual : result += "perceptual"; break;
				case RelativeColorimetric : result += "relative-colorimetric"; break;
				case Saturation : result += "saturation"; break;
				case AbsoluteColorimetric : result += "absolute-colorimetric"; break;
			}

			return result;
		}
	}
}
