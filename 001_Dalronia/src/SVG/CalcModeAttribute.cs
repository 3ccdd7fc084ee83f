/*
 * Turns an SVG calcMode keyword into one of four integer codes and back into a labelled string for
 * display. Parse matches exact, case-sensitive text: null falls back to InitDefaults, which picks
 * Linear. An unknown keyword adds a warning to the loader context without setting a code.
 */
using System;
using Dalronia.Xml;

namespace Dalronia.SVG
{
	internal class CalcModeAttribute:XmlEnumAttribute
	{
		/// <summary>
		/// Codes 0 to 3 are stored in enumValue, and ToString maps them back to the same keywords.
		/// </summary>
		public const int Discrete = 0;
		public const int Linear = 1;
		public const int Paced = 2;
		public const int Spline = 3;
		
		public CalcModeAttribute(XmlLoader context):base(context)
		{
		}
		
		public CalcModeAttribute(XmlLoader context, System.String value):base(context, value)
		{
		}
		
		protected override void Parse(System.String value)
		{
			if (value == null)
			{
				this.InitDefaults();
				return ;
			}
			
			System.String text;
			if ((text = value) != null)
			{
				if (text == "discrete")
				{
					this.enumValue = Discrete;
					return ;
				}
				else if (text == "linear")
				{
					this.enumValue = Linear;
					return ;
				}
				else if (text == "paced")
				{
					this.enumValue = Paced;
					return ;
				}
				else if (text == "spline")
				{
					this.enumValue = Spline;
					return ;
				}
				
				// No code is assigned on this path, so enumValue keeps whatever it held before
				// this call.
				base.context.AddWarning("Unknown calcMode value", value);
				return ;
			}
		}
		
		protected override void InitDefaults()
		{
			enumValue = Linear;
		}
		
		public override System.String ToString()
		{
			System.String ret = "";
			ret += "\n       calcMode: ";
            // A code outside 0 to 3 matches no case, so only the label is returned.
            switch(Value)
            {
                case Discrete:
                    ret += "discrete";
                    break;
                case Linear:
                    ret += "linear";
                    break;
                case Paced:
                    ret += "paced";
                    break;
                case Spline:
                    ret += "spline";
                    break;
            }
			return ret;
		}
	}
}
