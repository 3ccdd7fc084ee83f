/*
 * Maps a display attribute to Inline (0) or Block (1), accepting "block" and "display" as the same
 * value and falling back to Inline with a logged warning for any other word.
 */
using System;
using System.Xml.Serialization;

namespace Dalronia.MathML
{
	internal class DisplayValueAttribute:Dalronia.Xml.XmlEnumAttribute
	{
		public const int Inline=0;

		public const int Block=1;

		internal bool UnknownFlag;

		public DisplayValueAttribute(MathMlParser context):base(context)
		{
		}

		public DisplayValueAttribute(MathMlParser context,string value):base(context,value)
		{
		}

		public DisplayValueAttribute(MathMlParser context,string value,string name):base(context,value,name)
		{
		}

		protected override void Parse(string value)
		{
			if(value==null || value.Length==0)
			{
				InitDefaults();
				return ;
			}

			// Surrounding whitespace is dropped first, so " block " still matches; the flag is
			// cleared here and set again only in the default branch.
			value=value.Trim();
			UnknownFlag=false;
			switch(value)
			{
				case "inline":
					enumValue=0;
					return ;
				case "block":
				case "display":
					enumValue=1;
					return ;
				default:
					UnknownFlag=true;
					enumValue=0;
					context.Log.Warnings.Add(new Dalronia.Core.Warning("Unknown display value","Dalronia.Xml",Dalronia.Xml.XmlErrorLocation.Create(context,value)));
					return ;
			}
			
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
			UnknownFlag=true;
			enumValue=0;
		}
	}
}
