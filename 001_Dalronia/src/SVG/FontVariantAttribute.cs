/*
 * Reads a font-variant style value that is either the keyword normal or a length handled by
 * LengthAttribute. An empty value first falls back to the element's presentation-attribute result,
 * then to normal.
 */
using System;
using Dalronia.Xml;

namespace Dalronia.SVG
{
	internal class FontVariantAttribute : LengthAttribute
	{
		private bool isNormal = false;

		public FontVariantAttribute(SvgElement context): base((XmlLoader)context)
		{
		}

		public FontVariantAttribute(SvgElement context, string value): base((XmlLoader)context, value)
		{
		}

		public FontVariantAttribute(SvgElement context, string value, string name): 
			base((XmlLoader)context, value, name)
		{
		}

		protected override	void Parse(string value)
		{
			if(value == null || value.Length == 0)
			{
				// The fallback happens only when a name was given, and the element's
				// PresentationAttributeParser result is asked for that same name.
				if(attributeName != null)
				{
					PresentationAttributeParser res = 
						((XmlLoader)context as SvgElement).GetResult();
					value = res.Get(attributeName);
				}
			}

			if(value == null || value.Length == 0)
			{
				value = "normal";
			}

			// The comparison is exact and case-sensitive, and normal returns before base parsing,
			// so the base length is left untouched.
			isNormal = value.Equals("normal");
			if(isNormal)
			{
				return;
			}

			base.Parse(value);

		}

		public bool IsNormal
		{
			get {return isNormal;}
		}

		protected override	void InitDefaults()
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
