/*
 * Keeps an attribute's text as given; null or empty input becomes an empty string, so parsing it
 * leaves Value and ToString returning the empty string and not null.
 */
using System;
using System.Xml.Serialization;

namespace Dalronia.Xml
{
	internal class StringAttribute:XmlAttribute
	{
		protected string TextValue;
	
		public StringAttribute(XmlLoader context):base(context)
		{
		}
		
		public StringAttribute(XmlLoader context,string value):base(context,value)
		{
		}

		public StringAttribute(XmlLoader context,string value,string name):base(context,value,name)
		{
		}
		
		public StringAttribute(XmlLoader context,string value,bool flag):base(context,value,flag)
		{
		}

		protected override void Parse(string value)
		{
			if(value==null || value.Length==0)
			{
				InitDefaults();
				return ;
			}

			// Non-empty text is stored untrimmed, so surrounding spaces are kept.
			TextValue=value;
		}
		
		protected override void InitDefaults()
		{
			TextValue="";
		}

		public string Value
		{
			get
			{
				return TextValue;
			}
		}

		public override System.String ToString()
		{
			return TextValue;
		}
	}
}
