/*
 * Stores an attribute as an integer, defaulting to 0 for empty input.
 */
using System;
using System.IO;
using System.Xml.Serialization;

namespace Dalronia.Xml
{
	internal class IntegerAttribute:XmlAttribute
	{
		protected int IntValue;

		public IntegerAttribute(XmlLoader context):base(context)
		{
		}
		
		public IntegerAttribute(XmlLoader context,string value):base(context,value)
		{
		}

		public IntegerAttribute(XmlLoader context,string value,string name):base(context,value,name)
		{
		}
		
		public IntegerAttribute(XmlLoader context,string value,bool flag):base(context,value,flag)
		{
		}

		protected override void Parse(string value)
		{
			if(value==null || value.Length==0)
			{
				InitDefaults();
				return ;
			}

			try
			{
				// The text is read as a float and rounded, so "3.7" gives 4 and "2.5" gives 2
				// under Math.Round's default round-half-to-even rule. Text that fails to parse
				// keeps the previous value and adds a warning.
				IntValue=(int)System.Math.Round(Single.Parse(value));
			}
			catch(System.Exception)
			{
				context.Log.Warnings.Add(new Dalronia.Core.Warning("Invalid integer attribute value","Dalronia.Xml",XmlErrorLocation.Create(context,value)));
			}
		}
		
		protected override void InitDefaults()
		{
			IntValue=0;
		}

		public int Value
		{
			get
			{
				return IntValue;
			}
			set
			{
				IntValue=value;
			}
		}
		
		public override string ToString()
		{
			return IntValue.ToString();
		}
	}
}
