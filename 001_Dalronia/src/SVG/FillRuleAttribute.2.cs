/*
 * Parses fill-rule into the code 0 for nonzero or 1 for evenodd, stored in n28BF. When no text is
 * given, it first looks up n2A75 in the StyleDeclaration returned by n28F4, then falls back to
 * nonzero.
 */
using Dalronia.Xml;
using Dalronia.SVG;

namespace Dalronia.SVG
{
	/// <summary>
	/// Means that attribute or property can have one of 
	/// next values: nonzero, evenodd
	/// </summary>
	internal class FillRuleAttribute : XmlEnumAttribute
	{
		#region values
		public const int NonZero = 0;	// nonzero
		public const int EvenOdd = 1;		// evenodd
		#endregion
		
		#region constructors
        
		public FillRuleAttribute(ParseContext context) : base(context)
        {
		}
        
		public FillRuleAttribute(ParseContext context, string text) : base(context, text)
        {
		}
        
		public FillRuleAttribute(ParseContext context, string text, string name) : base(context, text, name)
        {
		}
		#endregion
		
		#region protected methods

		protected override void Parse(string text)
        {
			// The braceless if holds only the nested if, so the lookup runs only when text is
			// missing and n2A75 is set. n274A must be an SvgContext here, because the as-cast
			// gives null otherwise.
			if (text == null || text.Length == 0) 
				if (n2A75 != null)
				{
					StyleDeclaration sst = (n274A as SvgContext).n28F4();
					text=sst.Get(n2A75);
				} // if (n2A75 != null)

			if (text == null || text.Length == 0) 
				text="nonzero"; // initial value

			// Matching is exact and case-sensitive; any other text goes to n1C1C.
			switch (text)
			{
				case "nonzero": 
					n28BF = 0; 
					return;
				case "evenodd": 
					n28BF = 1;
					return; 
			}
				n274A.n1C1C("Unknown fill-rule value", text);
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
			str += "\n    fill-rule : ";
			switch (Value)
			{
				case 0	: str += "nonzero"; break;
				case 1	: str += "evenodd"; break;
			}
			return str;
		}
		
		#endregion

	} //class FillRuleAttribute
}
