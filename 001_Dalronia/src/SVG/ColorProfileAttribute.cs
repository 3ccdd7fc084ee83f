/*
 * Reads a color-profile value either as the auto or sRGB keyword, flagged by two booleans, or as a
 * name stored through the inherited StringAttribute parsing. ToString checks auto first, then
 * sRGB, and otherwise falls back to the base text.
 */
using System;
using Dalronia.Xml;

namespace Dalronia.SVG
{
	internal class ColorProfileAttribute:StringAttribute
	{
		private bool isAuto;
		private bool isSrgb;
		
		public ColorProfileAttribute(XmlLoader context):base(context)
		{
		}
		
		public ColorProfileAttribute(XmlLoader context, System.String value):base(context, value)
		{
		}

		protected override void  Parse(System.String value)
		{
			// Resets both flags, but isAuto is then overwritten by the keyword test.
			InitDefaults();

			isAuto = value.Equals("auto");
			if (isAuto)
				return ;

			isSrgb = value.Equals("sRGB");
			if (isSrgb)
				return ;

			//need to correct this incorrect ICCColor reprezentation
			value = value.Trim();
			// A url(...) form is unwrapped. For "url('p')", "url(" and the last character are
			// removed to give "'p'", quotes and brackets become '"', and the outer pair is
			// stripped, leaving p.
			if(value.Length > 4){
				System.String url = value.Substring(0, (((4)) - (0)));
				if(url.Equals("url(")){
					value = value.Remove(0, (4) - (0));
					value = value.Remove(value.Length - 1, (1));
					value = value.Replace('\'','"');
					value = value.Replace('(','"');
					value = value.Replace(')','"');
					value = value.Replace(',','"');
					if (value[0].Equals('"')){
						value = value.Remove(0, (1) - (0));
						value = value.Remove(value.Length - 1, (1));
					}
				}
			}

			base.Parse(value);
		}
		
		public bool IsAuto {
			get {
				return isAuto;
			}
			
		}
		
		public bool IsSrgb {
			get {
				return isSrgb;
			}
			
		}
		
		protected override void  InitDefaults()
		{
			isAuto = true;
			isSrgb = false;
		}
		
		public override System.String ToString()
		{
			System.String s = "";
			s += "\n   color-profile : ";
            if(IsAuto)
                return s + "auto";
            if(IsSrgb)
                return s + "sRGB";
			return s + base.ToString();
		}
	}
}
