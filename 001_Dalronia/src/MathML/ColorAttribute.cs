/*
 * Wraps a color attribute value and records whether it came from parsed text or from defaults.
 * Parsing goes through the base class, while the property-value constructor copies the components
 * from a resolved ColorValue instead.
 */
using Dalronia.Drawing;
using Dalronia.Xml;

namespace Dalronia.MathML
{
	internal class ColorAttribute : ColorValueAttribute
	{
		/// <summary>
		/// Stays true until Parse runs, so IsDefault reports whether any text was parsed through
		/// this object.
		/// </summary>
		private bool isDefault = true;

		/// <summary>
		/// Constructor
		/// </summary>
		public ColorAttribute(ParseContext context) : base(context) {}

		/// <summary>
		///  Constructor
		/// </summary>
		public ColorAttribute(ParseContext context, string InitialValue) : base(context, InitialValue) {}
		public ColorAttribute(ParseContext context, string InitialValue, string DefaultValue) : base(context, InitialValue, DefaultValue) {}
		public ColorAttribute(ParseContext context, string InitialValue, bool ignoreDefault) : base(context, InitialValue, ignoreDefault) {}

		public ColorAttribute(MathRoot context, PropertyValueAttribute InitialValue) : base(context) 
		{
			// A null value, or one that is not a ColorValue, leaves all three components at zero
			// and IsTransparent untouched.
			if(InitialValue == null)
			{
				R = G = B = 0;
				return;
			}
			
			ColorValue color = InitialValue as ColorValue;
			if(color == null)
			{
				R = G = B = 0;
				return;
			}

			R = color.R;
			G = color.G;
			B = color.B;

			// Only an alpha of 0 marks the attribute transparent; any other alpha is not kept,
			// since just R, G and B are copied.
			IsTransparent = color.A == 0;
		}

		/// <summary>
		/// Parses color attribute value
		/// </summary>
		protected override void Parse(string DefaultValue)
		{
			isDefault = false;
			base.Parse(DefaultValue);
		}

		public bool IsDefault
		{
			get{ return isDefault;}
		}
	}
}
