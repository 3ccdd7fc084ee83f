/*
 * Holds a font style as an integer. The value is 0 for "normal" or 1 for "italic" when parsed, is
 * cast from a Drawing.Fonts.FontStyle, or is picked from the type code of an attribute value
 * object. An unrecognised word falls back to 0 and logs a warning. ToString casts the stored
 * number back to Drawing.Fonts.FontStyle and prints that name in lower case, so a stored number
 * prints as whichever member of that enumeration has it.
 */
using System;
using System.Xml.Serialization;

namespace Dalronia.MathML
{
	internal class FontStyleAttribute:Dalronia.Xml.XmlEnumAttribute
	{
		public const byte Code1=1;
		public const byte Code2=2;
		public const byte Code3=3;
		public const byte Code4=4;
		public const byte Code5=5;
		public const byte Code6=6;
		public const byte Code7=7;
		public const byte Code8=8;
		public const byte Code9=9;
		public const byte Code10=10;
		public const byte Code11=11;
		public const byte Code12=12;
		public const byte Code13=13;
		public const byte Code14=14;
		public const byte Code15=15;
		public const byte Code16=16;
		public const byte Code17=17;
		public const byte Code18=18;
		public const byte Code19=19;
		public const byte Code20=20;
		public const byte Code21=21;
		public const byte Code22=22;
		public const byte Code23=23;
		public const byte Code24=24;
		public const byte Code25=25;
		public const byte Code26=26;
		public const byte Code27=27;
		public const byte Code28=28;
		public const byte Code29=29;
		public const byte Code30=30;
		public const byte Code31=31;
		public const byte Code32=32;
		public const byte Code33=33;
		public const byte Code34=34;
		public const byte Code35=35;

		/// <summary>
		/// Set by InitDefaults and cleared by the two recognised words; an unknown word leaves it
		/// as it was.
		/// </summary>
		internal bool UnknownFlag;
		
		public FontStyleAttribute(MathMlParser context):base(context)
		{
		}

		public FontStyleAttribute(MathMlParser context,string value):base(context,value)
		{
		}
		
		public FontStyleAttribute(MathMlParser context,Drawing.Fonts.FontStyle style):base(context)
		{
			this.enumValue=(int)style;
		}

		public FontStyleAttribute(MathMlParser context,Dalronia.Xml.FO.IAttributeValue style):base(context)
		{
			if(style==null)
			{
				this.enumValue=0;
				return ;
			}
			// Type codes map 16 to 0, 27 to 1, 28 to 2 and 29 to 3; any other code, like a null
			// value object, gives 0.
			switch(style.Type)
			{
				case 16:
					this.enumValue=0;
					break;
				case 27:
					this.enumValue=1;
					break;
				case 29:
					this.enumValue=3;
					break;
				case 28:
					this.enumValue=2;
					break;
				default:
					this.enumValue=0;
					break;
			}
		}

		public FontStyleAttribute(Dalronia.Xml.XmlLoader context,string value,string name):base(context,value,name)
		{
		}

		public FontStyleAttribute(MathMlParser context,string value,bool flag):base(context,value,flag)
		{
		}

		protected override void Parse(string value)
		{
			if(value==null || value.Length==0)
			{
				InitDefaults();
				return ;
			}

			// Matching is exact and case-sensitive, so "Italic" takes the warning path.
			switch(value)
			{
				case "normal":
					enumValue=0;
					UnknownFlag=false;
					return ;

				case "italic":
					enumValue=1;
					UnknownFlag=false;
					return ;
			}

			enumValue=0;
			context.Log.Warnings.Add(new Dalronia.Core.Warning("Unknown fontstyle value","Dalronia.Xml",Dalronia.Xml.XmlErrorLocation.Create(context,value)));
		}

		public bool IsUnknown
		{
			get
			{
				return UnknownFlag;
			}
		}

		protected override void InitDefaults()
		{
			enumValue=0;
			UnknownFlag=true;
		}

		public override string ToString()
		{
			string x="\n    fontStyle : ";
			return x+((Drawing.Fonts.FontStyle)this.enumValue).ToString().ToLower();
		}
	}
}
