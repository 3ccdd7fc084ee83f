/*
 * Maps the color-rendering keywords auto, optimizeSpeed and optimizeQuality to the codes 0, 1 and
 * 2 in n28BF, and ToString writes them back out through Value. A null text gives the default auto
 * (0), unlike color-interpolation, whose default is sRGB.
 */
using Dalronia.Xml;

namespace Dalronia.SVG
{
	/// <summary>
	/// Means that attribute or property can have one of 
	/// next values: auto, optimizeSpeed, optimizeQuality
	/// </summary>
	internal class ColorRenderingAttribute : XmlEnumAttribute
	{
		#region values
		public const int Auto = 0;
		public const int OptimizeSpeed = 1;
		public const int OptimizeQuality = 2;
		#endregion

		#region constructors
        
		public ColorRenderingAttribute(ParseContext context) : base(context)
        {
		}
        
		public ColorRenderingAttribute(ParseContext context, string text) : base(context, text)
        {
		}
        
		public ColorRenderingAttribute(ParseContext context, string text, string name) : base(context, text, name)
        {
		}
		#endregion

		#region protected methods

		protected override void Parse(string text)
        {
			if (text == null) 
			{ 
				SetDefaults();
				return;
			}

			// Keywords must match exactly, including case and whitespace; any other text goes to
			// n274A.n1C1C and no code is assigned here.
			switch (text)
			{
				case "auto": 
					n28BF = 0; 
					return;
				case "optimizeSpeed": 
					n28BF = 1;
					return; 
				case "optimizeQuality": 
					n28BF = 2; 
					return;
			}
			n274A.n1C1C("Unknown color-rendering value", text);
		}
        
		protected override void SetDefaults()
        {
			n28BF = 0;
		}
		#endregion
		
		#region public methods

		public override string ToString()
		{
			string str = "";			
			str += "\n    color-rendering : ";
			// A Value outside 0 to 2 adds no keyword, so only the label is returned.
			switch (Value)
			{
				case 0	: str += "auto"; break;
				case 1	: str += "optimizeSpeed"; break;
				case 2	: str += "optimizeQuality"; break;
			}
			return str;
		}
		#endregion

	} //class ColorRenderingAttribute
}
