/*
 * Holds a weight number for an attribute, taken from the words "normal" and "bold", from the type
 * code of an attribute value object, or from an integer given directly; anything else becomes 400.
 * Parsing overrides the integer-attribute base but stores its result in WeightValue instead of the
 * base's integer field, and the Value property declared here reads and writes that field, so code
 * holding an IntegerAttribute reference sees the base field instead.
 */
using System;
using System.Xml.Serialization;
using Dalronia.Drawing.Fonts;

namespace Dalronia.MathML
{
	internal class DirectionValue:Dalronia.Xml.IntegerAttribute
	{
		/// <summary>
		/// Set true only by InitDefaults and cleared only when "normal" or "bold" is parsed; an
		/// unrecognised word leaves it unchanged.
		/// </summary>
		internal bool UnknownFlag;
		protected int WeightValue;

		public DirectionValue(MathMlParser context):base(context)
		{
		}

		public DirectionValue(MathMlParser context,string value):base(context,value)
		{
		}

		public DirectionValue(Dalronia.Xml.XmlLoader context,string value,string name):base(context,value,name)
		{
		}
		
		public DirectionValue(MathMlParser context,string value,bool flag):base(context,value,flag)
		{
		}

		public DirectionValue(MathMlParser context,int weight):base(context)
		{
			this.WeightValue=weight;
		}

		public DirectionValue(MathMlParser context,Dalronia.Xml.FO.IAttributeValue weight):base(context)
		{
			// A null value object gets the same 400 as the default branch.
			if(weight==null)
			{
				WeightValue=400;
				return ;
			}
			switch(weight.Type)
			{
				case 16:
					WeightValue=400;
					break;
				case 31:
					WeightValue=700;
					break;
				case 32:
					WeightValue=900;
					break;
				case 33:
					WeightValue=100;
					break;
				default:
					WeightValue=400;
					break;
			}
			
		}

		protected override void Parse(string value)
		{
			if(value==null || value.Length==0)
			{
				InitDefaults();
				return ;
			}

			switch(value)
			{
				case "normal":
					UnknownFlag=false;
					WeightValue=400;
					return ;

				case "bold":
					UnknownFlag=false;
					WeightValue=700;
					return ;
			}

			WeightValue=400;
			context.Log.Warnings.Add(new Dalronia.Core.Warning("Unknown fontweight value","Dalronia.Xml",Dalronia.Xml.XmlErrorLocation.Create(context,value)));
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
			WeightValue=400;
		}

		public int Value
		{
			get
			{
				return WeightValue;
			}
			set
			{
				WeightValue=value;
			}
		}
	}
}
