/*
 * Converts the color-rendering keywords auto, optimizeSpeed and optimizeQuality into codes 0 to 2
 * and back. Parse resets to Auto on null and returns on the first exact match. Otherwise it adds a
 * warning naming the rejected value to the loader context.
 */
using System;
using Dalronia.Xml;

namespace Dalronia.SVG
{
	internal class ColorRenderingAttribute:XmlEnumAttribute
	{
		/// <value>  auto
		/// </value>
		public const int Auto = 0;
		
		/// <value>  optimizeSpeed
		/// </value>
		public const int OptimizeSpeed = 1;
		
		/// <value>  optimizeQuality
		/// </value>
		public const int OptimizeQuality = 2;
		
		public ColorRenderingAttribute(XmlLoader context):base(context)
		{
		}
		
		public ColorRenderingAttribute(XmlLoader context, System.String value):base(context, value)
		{
		}
		
		public ColorRenderingAttribute(XmlLoader context, System.String value, System.String name):base(context, value, name)
		{
		}
		
		/// <value>  initialize the color rendering
		/// </value>
		/// <parameter>  the String representation of the color rendering
		/// </parameter>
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
				// The comparison uses string equality, so case must match exactly.
				if (text == "auto")
				{
					this.enumValue = Auto;
					return ;
				}
				else if (text == "optimizeSpeed")
				{
					this.enumValue = OptimizeSpeed;
					return ;
				}
				else if (text == "optimizeQuality")
				{
					this.enumValue = OptimizeQuality;
					return ;
				}
				
				// No code is assigned here, so enumValue keeps its previous value.
				base.context.AddWarning("Unknown color-rendering value", value);
				return ;
			}
		}
		
		/// <summary>
		/// Auto is both the default and code 0.
		/// </summary>
		protected override void  InitDefaults()
		{
			enumValue = Auto;
		}
		
		public override System.String ToString()
		{
			System.String ret = "";
			
			ret += "\n    color-rendering : ";
            // A code outside 0 to 2 produces the label with nothing after it.
            switch(Value)
            {
                case Auto:
                    ret += "auto";
                    break;
                case OptimizeSpeed:
                    ret += "optimizeSpeed";
                    break;
                case OptimizeQuality:
                    ret += "optimizeQuality";
                    break;
            }
			
			return ret;
		}
	}
}
