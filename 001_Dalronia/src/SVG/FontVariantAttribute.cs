using System;
using Dalronia.Xml;

namespace Dalronia.SVG
{
	internal class FontVariantAttribute : n2CCEAttribute
	{
		private bool isNormal = false;

		public FontVariantAttribute(SvgContext context): base((ParseContext)context)
		{
		}

		public FontVariantAttribute(SvgContext context, string value): base((ParseContext)context, value)
		{
		}

		public FontVariantAttribute(SvgContext context, string value, string name): 
			base((ParseContext)context, value, name)
		{
		}

		/// <summary>
		/// An empty value is looked up in the style under this attribute's name and falls back to
		/// normal.
		/// </summary>
		protected override	void Parse(string value)
		{
			if(value == null || value.Length == 0)
			{
				if(n2A75 != null)
				{
					StyleDeclaration res = 
						((ParseContext)n274A as SvgContext).n28F4();
					value = res.Get(n2A75);
				}
			}

			if(value == null || value.Length == 0)
			{
				value = "normal";
			}

			isNormal = value.Equals("normal");
			if(isNormal)
			{
				return;
			}

			// Anything other than normal is parsed as a number by the base class.
			base.Parse(value);

		}

		public bool IsNormal
		{
			get {return isNormal;}
		}

		protected override	void SetDefaults()
		{
			isNormal = true;
			return;
		}

		public override string ToString()
		{
			string s = "";
			s += "\n      text-anchor: ";
			if(IsNormal)
			{
				return s + "normal";
			}
			
			return s + base.ToString();
		}
	} // FontVariantAttribute
}
