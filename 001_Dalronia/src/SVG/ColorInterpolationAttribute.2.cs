/*
 * Maps the color-interpolation keywords auto, sRGB and linearRGB to the integer codes 0, 1 and 2
 * stored in n28BF. ToString reads the code back through Value and turns it into the keyword again.
 * Parse and SetDefaults are the only methods here that write the code.
 */
using Dalronia.Xml;

namespace Dalronia.SVG
{
	/// <summary>
	/// Means that attribute or property can have one of 
	/// next values: auto, linearRGB, sRGB
	/// 
	/// </summary>
	internal class ColorInterpolationAttribute : XmlEnumAttribute
	{
		#region values
		public const int Auto = 0;
		public const int SRgb = 1;
		public const int LinearRgb = 2;
		#endregion
		
		#region constructors
        
		public ColorInterpolationAttribute(ParseContext context) : base(context)
        {
		}
        
		public ColorInterpolationAttribute(ParseContext context, string text) : base(context, text)
        {
		}
        
		public ColorInterpolationAttribute(ParseContext context, string text, string name) : base(context, text, name)
        {
		}
		#endregion

		#region protected methods

		protected override void Parse(string text)
        {
			// A null text falls back to SetDefaults, which selects sRGB (1), not auto.
			if (text == null) 
			{ 
				SetDefaults();
				return;
			}

			// Matching is exact and case-sensitive with no trimming, so "SRGB" or " auto" falls
			// through to n1C1C and this method assigns no code.
			switch (text)
			{
				case "auto": 
					n28BF = 0; 
					return;
				case "sRGB": 
					n28BF = 1;
					return; 
				case "linearRGB": 
					n28BF = 2; 
					return;
			}
				n274A.n1C1C("Unknown color-interpolation value", text);
		}
        
		protected override void SetDefaults()
        {
			n28BF = 1;
		}
		
		#endregion
		
		#region public methods

		public override string ToString()
		{
			string str = "";			
			str += "\n    color-interpolation : ";
			switch (Value)
			{
				case 0	: str += "auto"; break;
				case 1	: str += "sRGB"; break;
				case 2	: str += "linearRGB"; break;
			}
			return str;
		}
		
		#endregion

	} //class ColorInterpolationAttribute
}
