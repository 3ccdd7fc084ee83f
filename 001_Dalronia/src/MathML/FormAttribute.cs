/*
 * Maps an operator form word to Prefix, Infix or Postfix. Infix is the default for empty input and
 * also the fallback for unknown words, which additionally log a warning and set the unknown flag.
 */
using System.Xml.Serialization;

namespace Dalronia.MathML
{
	internal class FormAttribute:Dalronia.Xml.XmlEnumAttribute
	{
		public const int Prefix=0;
		public const int Infix=1;
		public const int Postfix=2;
		internal bool UnknownFlag;
		
		public FormAttribute(MathMlParser context):base(context)
		{
		}
		
		public FormAttribute(MathMlParser context,string value):base(context,value)
		{
		}

		public FormAttribute(MathMlParser context,string value,string name):base(context,value,name)
		{
		}

		protected override void Parse(string value)
		{
			if(value==null || value.Length==0)
			{
				InitDefaults();
				return ;
			}

			// Cleared before the switch so a later valid parse undoes an earlier unknown one; only
			// the default branch sets it again.
			UnknownFlag=false;
			switch(value)
			{
				case "prefix":
					enumValue=Prefix;
					return ;
				case "infix":
					enumValue=Infix;
					return ;
				case "postfix":
					enumValue=Postfix;
					return ;
				default:
					UnknownFlag=true;
					enumValue=Infix;
					context.Log.Warnings.Add(new Dalronia.Core.Warning("Unknown form value","Dalronia.Xml",Xml.XmlErrorLocation.Create(context,value)));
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
			enumValue=Infix;
		}
	}
}
